/*
 * Tracks the one selected application and keeps it in three places: the static Application
 * property, the data cache under CACHE_KEY, and a streaming-assets JSON file.
 * GetSelectedApplication loads it lazily and memoizes the promise. SelectApplication,
 * UpdateApplication and Create go through the server and keep the build team's fastlane files in
 * step. DeselectApplication wipes every copy.
 */
using RSG;
using System;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Tools.Unity;

namespace AlreNor.Services.GamingCloud
{
    public static class ApplicationController
    {
        /// <summary>
        /// Shared by all callers of GetSelectedApplication, so callers during a load wait on one
        /// promise. It is set back to null on failure and by DeselectApplication, so a later call
        /// starts over.
        /// </summary>
        private static IPromise<Application> _initPromise;

        public static Application Application { get; private set; }

        private static string FILE_PATH = "application.json"; 
        private static string CACHE_KEY = "APPLICATION";

        public static IPromise Init(bool isAdmin = true)
        {
            // Resolves at once when an application is already in memory. Otherwise the Catch
            // absorbs any load failure, so the returned promise resolves whether or not an
            // application was found.
            return (Application != null) ? Promise.Resolved() : GetSelectedApplication(isAdmin).Then(app => {
                return Promise.Resolved();
            }).Catch(a => {
                Promise.Resolved();
            });
        }

        public static IPromise<Application> GetOne(string appSlug, bool isAdmin = true, bool forceReset = false)
        {
            JSONObject param = new JSONObject();
            param.Add("appSlug", appSlug);
            return DataLoader.GetOne<Application>(
                isAdmin ? "/admin/application/get" : "/application/get", "application", param,
                CACHE_KEY, false, FILE_PATH, isAdmin, false, forceReset
                );
        }

        public static IPromise<Application> GetSelectedApplication(bool isAdmin = true)
        {
            // Lookup order is the memoized promise, then the data cache, then the JSON file. For
            // example, a first call with an empty cache reads application.json; for an admin with
            // an open session, it then refetches the application from the server by its slug.
            if (_initPromise != null)
            {
                return _initPromise;
            }
            Application = DataCache.GetOne<Application>(CACHE_KEY);

            if (Application != null)
            {
                _initPromise = Promise<Application>.Resolved(Application);
                return _initPromise;
            }
            _initPromise = StreamingAssets.GetObject(FILE_PATH)
            .Then(json => {
                    Application = new Application(json);
                    return (!isAdmin || !MemberController.IsSessionOpen()) ? Promise<Application>.Resolved(Application) : GetOne(Application.Slug);
                }).Catch(error => {
                    return Promise<Application>.Rejected(new Exception("No application was selected"));
                });
            // A separate branch clears the memo on rejection so the next call retries. The
            // original promise, not this branch, is returned.
            _initPromise.Catch(error => {
                _initPromise = null;
                return Promise<Application>.Rejected(error);
            });
            return _initPromise;
        }

        public static IPromise<Application> SelectApplication(string appSlug)
        {
            return GetOne(appSlug).Then(application => {
                Application = application;
                // After switching, the build team named in the workspace settings rewrites its
                // fastlane files for the new application. An unknown team name gives null and the
                // step is skipped.
                return WorkspaceSettings.Get().Then(workspaceSettings => {
                    BuildTeam buildTeam = BuildTeam.FindBuildTeam(workspaceSettings.BuildTeamName);
                    buildTeam?.LoadApplication();
                    return application;
                });
            });
        }

        public static IPromise<Application> UpdateApplication(JSONObject data, FormFile file)
        {
            return GetSelectedApplication().Then(a => 
            {
                // The edits are applied to the in-memory Application before the request. If the
                // request fails, memory keeps them but the cache and file are not rewritten.
                Application.Init(data);
                Application.UpdateUnitySetting();
                JSONObject param = Application.ToJSON();
                param.Remove("iosAppId");
                return DataLoader.GetOne<Application>("/admin/application/update", "application", param, adminUse: true, file: file);
            }).Then(application =>
            {
                Application.Init(application.ToJSON());
                Application.UpdateUnitySetting();
                DataCache.CacheOne(CACHE_KEY, Application);
                StreamingAssets.SaveObject(FILE_PATH, Application.ToJSON());
                return Application;
            });
        }

        public static void DeselectApplication()
        {
            Application = null;
            _initPromise = null;
            DataCache.RemoveOne(CACHE_KEY);
            StreamingAssets.RemoveFile(FILE_PATH);
            ShopSDK.Reset();
        }

        public static IPromise<Application> Create(string orgSlug, string appName, string appSlug = null)
        {
            var param = new JSONObject();
            param.Add("orgSlug", orgSlug);
            param.Add("name", appName);
            // appSlug is sent only when given; the selection below uses the slug returned for the
            // current environment in either case.
            if (appSlug != null)
                param["appSlug"] = appSlug;

            return RequestHandler.PostAsAdminForStageProd("/admin/application/create", param)
            .Then(responses =>
            {
                DataCache.RemoveOne("MEMBER_APPLICATIONS");
                return SelectApplication(responses[WorkspaceSettings.GetEnvironment()].Data["appSlug"].AsString);
            });
        }
    }
}
