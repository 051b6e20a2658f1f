/*
 * Sends POST requests to the game backend, either as a player or as an editor admin, and turns the
 * JSON reply into an APIResponse promise. Both entry points start with Init, which chains SDK
 * setup, workspace settings and, optionally, the selected application into a map holding server
 * URL, timeout, app slug and version. They then add identity fields, build the URL from server,
 * slug and route, and send through WebRequest. ResolvePromise receives the reply and resolves on
 * success; otherwise it rejects with the first error, closing the session first on a wrong token.
 * PostAsAdminForStageProd runs the admin call against one or two environments and collects the
 * replies by environment.
 */
#region Usings

using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.MetaGame;
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Tools.NET;
using RSG;
using System;
using System.Collections.Generic;
using System.Linq;

#endregion
namespace AlreNor.Services.DevTools.Request {
    public static class RequestHandler {
        #region Private

        //=======================================================|PRIVATE
        private static IPromise<Dictionary<string, string>> Init(
            bool autoCreateAccount,
            bool isAdmin = false,
            bool useAppSlug = true,
            WorkspaceSettings.ENVIRONMENT? environment = null) {
            // Filled across the chained callbacks: ProdServerURL and RequestTimeout are added once
            // settings arrive, while AppSlug and VersionNumber are added only when an application
            // is returned.
            Dictionary<string, string> data = new Dictionary<string, string>();
            // The third argument is fixed to false; callers choose only the first two.
            return SDK.Init(autoCreateAccount, isAdmin, false)
                .Then(e => {
                    return WorkspaceSettings.Get();
                })
                .Then(settings => {
                    data.Add("ProdServerURL", settings.GetUrl(environment));
                    data.Add("RequestTimeout", settings.RequestTimeout.ToString());

                    // When the slug is skipped the next step receives null and adds no slug or
                    // version, so GetURL later uses "api" in its place.
                    if (useAppSlug) {
                        return ApplicationController.GetSelectedApplication(isAdmin);
                    }
                    else {
                        return Promise<Application>.Resolved(null);
                    }
                })
                .Then(app => {
                    if (app !=  null) {
                        data.Add("AppSlug", app.Slug);
                        data.Add("VersionNumber", app.VersionNumber);
                    }
                    return data;
                });
        }
        
        //=======================================================|PUBLIC
        /// <summary>
        /// The main method to call APIs as a normal user.
        /// </summary>
        /// <param name="route">API route</param>
        /// <param name="parameters">JSONObject of parameters</param>
        /// <param name="needSDKInitialized">Init the SDK if not already done</param>
        /// <returns>IPromise of APIResponse</returns>
        public static IPromise<APIResponse> Post(
            string route,
            JSONObject parameters = null,
            bool needSDKInitialized = true,
            FormFile file = null) {
            // Created up front and returned at once; it is settled later inside the chained
            // callbacks, either by ResolvePromise or by one of the two Catch handlers.
            Promise<APIResponse> promise = new Promise<APIResponse>();

            // A route containing "public" anywhere, e.g. "/public/ping", sends false to Init
            // whatever the caller passed; this flag reaches SDK.Init as its first argument.
            if (route.Contains("public")) {
                needSDKInitialized = false;
            }

            Init(needSDKInitialized)
                .Then(data => {
                    // TryGetValue leaves a string null when its key is missing, so a missing slug
                    // becomes "api" in GetURL and a missing version is added as null.
                    data.TryGetValue("ProdServerURL", out string prodServerUrl);
                    data.TryGetValue("AppSlug", out string appSlug);
                    data.TryGetValue("VersionNumber", out string versionNumber);

                    if (!data.TryGetValue("RequestTimeout", out string requestTimeout)) {
                        // Fallback used when settings supply no timeout; the value goes through
                        // int.Parse, so it has to be an integer string.
                        requestTimeout = "5000";
                    }

                    if (parameters == null)
                        parameters = new JSONObject();

                    // For routes containing "signed", the same timestamp is sent as a field and
                    // passed to Encryption.Encrypt together with the text of the timestamp
                    // followed by the session id.
                    if (route.Contains("signed")) {
                        double timestamp = DataCache.GetTimeStamp();
                        parameters.Add("signature", Encryption.Encrypt(timestamp + Session.Instance.Id, timestamp));
                        parameters.Add("timestamp", timestamp);
                    }

                    // Identity fields are added after the signature fields, on the same parameter
                    // object.
                    parameters = AddParameters(parameters, versionNumber);

                    string url = GetURL(route, prodServerUrl, appSlug);

                    // Network failures and failed responses both end as rejections of the returned
                    // promise; the parsed timeout is passed to WebRequest with the request.
                    WebRequest.PostRequest(url, parameters, int.Parse(requestTimeout), file)
                        .Then(json => ResolvePromise(url, json, promise))
                        .Catch(err => promise.Reject(err));
                })
                .Catch(error => promise.Reject(error));

            return promise;
        }

        public static IPromise<APIResponse> PostAsAdmin(
            string route,
            JSONObject parameters = null,
            bool useAppSlug = true,
            bool noCredentials = false,
            FormFile file = null,
            WorkspaceSettings.ENVIRONMENT? environment = null) {

            // Without an open admin session for the target environment the call fails at once: the
            // member is logged out and the promise is rejected with NOT_LOGGED_IN, so no request
            // is sent. Setting noCredentials skips this check.
            if (!noCredentials && !MemberController.IsSessionOpen(environment)) {
                MemberController.LogOut();
                ShellLog.Log(ShellLog.LogSource.Web, "You are not logged in.");
                return Promise<APIResponse>.Rejected(new AlreNorError(ERROR_STATUS.NOT_LOGGED_IN, "You are not logged in."));
            }

            Promise<APIResponse> promise = new Promise<APIResponse>();

            // autoCreateAccount is false and isAdmin true here; useAppSlug and environment pass
            // through, so the server URL matches the chosen environment.
            Init(false, true, useAppSlug, environment)
                .Then(data => {
                    data.TryGetValue("ProdServerURL", out string prodServerUrl);
                    data.TryGetValue("AppSlug", out string appSlug);
                    data.TryGetValue("VersionNumber", out string versionNumber);

                    if (!data.TryGetValue("RequestTimeout", out string requestTimeout)) {
                        requestTimeout = "5000";
                    }

                    if (parameters == null)
                        parameters = new JSONObject();

                    // Admin calls get editor identity fields instead of the player ones, and no
                    // signature, whatever the route.
                    parameters = AddAdminParameters(parameters, environment);

                    string url = GetURL(route, prodServerUrl, appSlug);

                    // true marks the reply as admin, so a wrong-token error logs the member out
                    // instead of closing the player session.
                    WebRequest.PostRequest(url, parameters, int.Parse(requestTimeout), file)
                        .Then(json => ResolvePromise(url, json, promise, true))
                        .Catch(err => promise.Reject(err));
                })
                .Catch(error => promise.Reject(error));

            return promise;
        }

        public static IPromise<Dictionary<WorkspaceSettings.ENVIRONMENT, APIResponse>> PostAsAdminForStageProd(
            string route,
            JSONObject parameters = null,
            bool useAppSlug = true,
            bool noCredentials = false,
            FormFile file = null) {

            Dictionary<WorkspaceSettings.ENVIRONMENT, APIResponse> dictionaryAPIResponse = new Dictionary<WorkspaceSettings.ENVIRONMENT, APIResponse>();
            List<IPromise<APIResponse>> promises = new List<IPromise<APIResponse>>();
            // Outside LOCAL the same route is sent to PRODUCTION and STAGE in parallel; in LOCAL
            // it is sent once with no explicit environment and stored under LOCAL.
            if (WorkspaceSettings.GetEnvironment() != WorkspaceSettings.ENVIRONMENT.LOCAL) {
                promises.Add(PostAsAdmin(route, parameters, useAppSlug, noCredentials, file, WorkspaceSettings.ENVIRONMENT.PRODUCTION)
                    .Then(result => {
                        // Each reply is stored under its own environment as it arrives, so the
                        // order of arrival does not matter.
                        dictionaryAPIResponse.Add(WorkspaceSettings.ENVIRONMENT.PRODUCTION, result);
                        return result;
                    }));
                promises.Add(PostAsAdmin(route, parameters, useAppSlug, noCredentials, file, WorkspaceSettings.ENVIRONMENT.STAGE)
                    .Then(result => {
                        dictionaryAPIResponse.Add(WorkspaceSettings.ENVIRONMENT.STAGE, result);
                        return result;
                    }));
            } else {
                promises.Add(PostAsAdmin(route, parameters, useAppSlug, noCredentials, file)
                    .Then(result => {
                        dictionaryAPIResponse.Add(WorkspaceSettings.ENVIRONMENT.LOCAL, result);
                        return result;
                    })
                );
            }
            // All resolves only when every call succeeds and then hands back the filled
            // dictionary; one rejection rejects the whole result.
            return Promise<APIResponse>.All(promises).Then(results => Promise<Dictionary<WorkspaceSettings.ENVIRONMENT, APIResponse>>.Resolved(dictionaryAPIResponse));
        }

        private static void ResolvePromise(string url, JSONNode json, Promise<APIResponse> promise, bool isAdmin = false) {
            // json is cast with as, so a node that is not an object reaches APIResponse as null.
            APIResponse response = new APIResponse(json as JSONObject);

            if (response.IsSuccess) {
                promise.Resolve(response);
                return;
            }

            // Only the first error is inspected, and it is also the rejection reason.
            if(response.Errors[0] != null && response.Errors[0].Code == ERROR_STATUS.WRONG_TOKEN) {
                if (isAdmin) {
                    MemberController.LogOut();
                }
                else {
                    Session.Instance.Close();
                }
            }

            promise.Reject(response.Errors[0]);
        }

        private static string GetURL(string route, string prodServerURL, string appSlug = null) {
            // Example: server "srv", slug null and route "/public/ping" give
            // "srv/api/public/ping"; with slug "game" the result is "srv/game/public/ping". No
            // separator is added before route, so it is expected to start with "/".
            return prodServerURL + "/" + (appSlug ?? "api") + route;
        }


        private static JSONObject AddParameters(JSONObject parameters, string versionNumber) {
            parameters.Add("deviceId", Session.Instance.DeviceId);
            parameters.Add("app_version", versionNumber);
            // Uses the server code table, so only "fr" or "en" is sent.
            parameters.Add("language", Language.LanguageConverter.GetSystemLanguageFormatedForBack());
            parameters.Add("device", "android");

            // id and token are added only when the session holds them, so requests made before
            // login carry only the device fields.
            if (Session.Instance.Id != null) {
                parameters.Add("id", Session.Instance.Id);
            }

            if (Session.Instance.Token != null) {
                parameters.Add("token", Session.Instance.Token);
            }

            return parameters.AsObject;
        }

        private static JSONObject AddAdminParameters(JSONObject parameters, WorkspaceSettings.ENVIRONMENT? environment = null) {
            WorkspaceSettings.ENVIRONMENT environmentResolved = environment ?? WorkspaceSettings.GetEnvironment();

            parameters.Add("device", "editor");
            // deviceId is read from the resolved environment's session even when no session is
            // open there.
            parameters.Add("deviceId", MemberController.SESSIONS[environmentResolved].DeviceId);

            // id and token are added only for an open session; with noCredentials set, a request
            // can go out with no identity.
            if (MemberController.IsSessionOpen(environmentResolved)) {
                parameters.Add("id", MemberController.SESSIONS[environmentResolved].Id);
                parameters.Add("token", MemberController.SESSIONS[environmentResolved].Token);
            }

            return parameters.AsObject;
        }
        #endregion
    }
}
