using System;

namespace AlreNor.Services.CustomUserData {
    [Obsolete("DataSaveModule Module has been deprecated. Please use the DataSave module")]
    public static class UserDataSaver {
        /// <summary>
        /// Caches a module under the name of its type.
        /// </summary>
        public static void Cache(DataSaveModule module) {
            module.Cache(module.GetType().Name);
        }
    }
}
