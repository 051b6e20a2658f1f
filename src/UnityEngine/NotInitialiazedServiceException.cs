/*
 * Exception whose message includes the upper-cased service name.
 */
using System;

namespace UnityEngine {
    public class NotInitialiazedServiceException : Exception {
        public NotInitialiazedServiceException(string serviceName) : base("IF YOU WAN'T TO USE " + serviceName.ToUpper() + " THINK ABOUT INITIALIZED IT BEFORE!") {}
    }
}
