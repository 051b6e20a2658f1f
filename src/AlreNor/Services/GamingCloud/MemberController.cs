/*
 * Holds one login session per environment and drives member sign-up, login and logout against the
 * server. Create and Login post to stage and production together and clear the data cache. They
 * then open the session of each environment that answered and hand back the current environment's
 * response. IsSessionOpen and LogOut read and close those sessions.
 */
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.Request;
using RSG;

namespace AlreNor.Services.GamingCloud
{
    public static class MemberController
	{
		/// <summary>
		/// Built once per process; each session loads its saved state from the cache for its own
		/// environment.
		/// </summary>
		public static readonly Dictionary<WorkspaceSettings.ENVIRONMENT, MemberSession> SESSIONS = new Dictionary<WorkspaceSettings.ENVIRONMENT, MemberSession>()
        {
            {WorkspaceSettings.ENVIRONMENT.PRODUCTION, new MemberSession(WorkspaceSettings.ENVIRONMENT.PRODUCTION)},
            {WorkspaceSettings.ENVIRONMENT.STAGE, new MemberSession(WorkspaceSettings.ENVIRONMENT.STAGE)},
            {WorkspaceSettings.ENVIRONMENT.LOCAL, new MemberSession(WorkspaceSettings.ENVIRONMENT.LOCAL)}
        };

        public static bool IsSessionOpen(WorkspaceSettings.ENVIRONMENT? environment = null)
        {
            // With no argument, the current workspace environment is checked; an open session
            // needs both an id and a token.
            if (environment == null)
            {
                environment = WorkspaceSettings.GetEnvironment();
            }

            return (SESSIONS != null && SESSIONS.ContainsKey((WorkspaceSettings.ENVIRONMENT)environment) && SESSIONS[(WorkspaceSettings.ENVIRONMENT)environment].IsOpen);
        }

		public static IPromise<APIResponse> Create(string mail, string password, string firstName, string lastName)
        {
			JSONObject json = new JSONObject();
			json.Add("mail", mail);
			json.Add("password", password);
			json.Add("firstname", firstName);
			json.Add("lastname", lastName);

            return RequestHandler.PostAsAdminForStageProd("/admin/member/create", json, noCredentials:true)

            .Then(apiResponses =>
            {
                DataCache.RemoveAll();
                foreach (var pair in apiResponses)
                {
                    // Each response's data becomes the saved session for its environment.
                    SESSIONS[pair.Key].Open(pair.Value.Data);
                }
                
                return Promise<APIResponse>.Resolved(apiResponses[WorkspaceSettings.GetEnvironment()]);
            });
		}

		public static IPromise<APIResponse> Login(string mail, string password)
        {
            // An already open session skips the request and resolves with null, so callers must
            // allow a null response.
            if (SESSIONS[WorkspaceSettings.GetEnvironment()].IsOpen)
            {
                return Promise<APIResponse>.Resolved(null);
            }

			JSONObject json = new JSONObject();
			json.Add("mail", mail);
			json.Add("password", password);

			return RequestHandler.PostAsAdminForStageProd("/admin/member/login", json, noCredentials:true)

            .Then(apiResponses =>
            {
                DataCache.RemoveAll();
                foreach (var pair in apiResponses)
                {
                    SESSIONS[pair.Key].Open(pair.Value.Data);
                }
                
                return Promise<APIResponse>.Resolved(apiResponses[WorkspaceSettings.GetEnvironment()]);
            });
		}

        public static void LogOut()
        {
            DataCache.RemoveAll();

            // On LOCAL only the local session is closed; otherwise production and stage are closed
            // together, matching how Login opens them.
            if (WorkspaceSettings.GetEnvironment() == WorkspaceSettings.ENVIRONMENT.LOCAL)
            {
                SESSIONS[WorkspaceSettings.GetEnvironment()].Close();
            }
            else
            {
                SESSIONS[WorkspaceSettings.ENVIRONMENT.PRODUCTION].Close();
                SESSIONS[WorkspaceSettings.ENVIRONMENT.STAGE].Close();
            }
        }

        public static IPromise<Dictionary<string, Organization>> GetApplications()
        {
            // Cached under MEMBER_APPLICATIONS, the key that ApplicationController.Create and
            // OrganizationController.Create remove after creating something.
            return DataLoader.GetMap<Organization>(
                "/admin/member/get/applications", "memberships", null, "MEMBER_APPLICATIONS", false,
                null, true, false, false, true
            );
        }
	}
}
