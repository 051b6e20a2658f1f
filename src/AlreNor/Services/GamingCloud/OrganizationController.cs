/*
 * Creates an organization on the admin server and returns it built from the request's own name and
 * slug.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.Request;
using RSG;
using UnityEngine.Networking;

namespace AlreNor.Services.GamingCloud
{
	public static class OrganizationController
	{
		public static IPromise<Organization> Create(string name, string slug)
		{
			JSONObject param = new JSONObject();
			param.Add("name", name);
			param.Add("slug", slug);

			return RequestHandler.PostAsAdmin("/admin/organization/create", param)

            .Then(response => 
            {
                // The cached member lists are dropped so they are not reused. The result is built
                // from param rather than the response, so only name and slug are set and
                // Applications is empty.
                DataCache.RemoveOne("MEMBER_APPLICATIONS");
                DataCache.RemoveOne("MEMBER_ORGANIZATIONS");
                var organization = new Organization();
                organization.Init(param);
                return organization;
            });
		}
	}
}
