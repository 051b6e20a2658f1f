/*
 * Writes fastlane configuration files as plain text. One method writes a Fastfile with a beta lane
 * for iOS and one for Android, filled in from the given application. The other writes an Appfile
 * with four identifiers. Both write to paths relative to the working directory and replace any
 * existing file.
 */
using AlreNor.Services.GamingCloud;
using System.IO;
using System.Text;

namespace AlreNor.Services.DevTools.FastFile
{
    public static class FastlaneFileGenerator
    {
        /// <summary>
        /// Each value is inserted as it is, with no escaping. On Android, an app named Foo is built
        /// in ./Builds/Android/Foo and uploads
        /// ./Builds/Android/Foo/build/outputs/apk/release/Foo-release.apk to the alpha track under
        /// AndroidAppId, signed with the KeyStoreName alias. The key password is read from the
        /// KEYSTORE_KEY_PASSWORD environment variable when the lane runs.
        /// </summary>
        public static void CreateFastFile(Application app, string matchBranch, string fastFilePath = "fastlane/Fastfile")
        {
            var fastFile = new StringBuilder();

            // The iOS lane runs these steps in order: produce with the app name, match on the
            // given branch for appstore signing, automatic code signing on the Xcode project, an
            // App Store build from the workspace, and a TestFlight upload that does not wait for
            // processing.
            fastFile.AppendLine("default_platform(:ios)")
                .AppendLine(string.Empty)
                .AppendLine("platform :ios do")
                .AppendLine("\tlane :beta do")
                .AppendLine("\t\tproduce(")
                .AppendFormat("\t\t\tapp_name: \"{0}\"\n", app.Name)
                .AppendLine("\t\t)")
                .AppendLine("\t\tmatch(")
                .AppendLine("\t\t\tgit_url:\"git@bitbucket.org:madboxgames/signing_identity.git\",")
                .AppendFormat("\t\t\tgit_branch:\"{0}\",\n", matchBranch)
                .AppendLine("\t\t\ttype:\"appstore\",")
                .AppendFormat("\t\t\tapp_identifier:\"{0}\"\n", app.AndroidAppId)
                .AppendLine("\t\t)")
                .AppendLine("\t\tenable_automatic_code_signing(")
                .AppendLine("\t\t\tpath: \"./Builds/iOS/Unity-iPhone.xcodeproj\"")
                .AppendLine("\t\t)")
                .AppendLine("\t\tbuild_app(")
                .AppendLine("\t\t\texport_method: \"app-store\",")
                .AppendLine("\t\t\tcodesigning_identity: \"iPhone Developer\",")
                .AppendLine("\t\t\tworkspace: \"./Builds/iOS/Unity-iPhone.xcworkspace\",")
                .AppendLine("\t\t\txcargs: \"-allowProvisioningUpdates\",")
                .AppendLine("\t\t\tskip_profile_detection: true")
                .AppendLine("\t\t)")
                .AppendLine("\t\tupload_to_testflight(")
                .AppendLine("\t\t\tskip_waiting_for_build_processing: true")
                .AppendLine("\t\t)")
                .AppendLine("\tend")
                .AppendLine("end")
                .AppendLine(string.Empty)
                .AppendLine(string.Empty)
                .AppendLine("platform :android do")
                .AppendLine("\tlane :beta do")
                .AppendLine("\t\tgradle(")
                .AppendLine("\t\t\tproject_dir: './Builds/Android/" + app.Name + "',")
                .AppendLine("\t\t\ttask: 'assemble',")
                .AppendLine("\t\t\tbuild_type: 'Release',")
                .AppendLine("\t\t\tproperties: {")
                .AppendLine("\t\t\t\t\"android.injected.signing.store.file\" => \"/Users/buildagent/.jenkins/workspace/AndroidKeyStore/GameKeystore.keystore\",")
                .AppendLine("\t\t\t\t\"android.injected.signing.store.password\" => \"<KEYSTORE_PASSWORD>\",")
                .AppendLine("\t\t\t\t\"android.injected.signing.key.alias\" => \"" + app.KeyStoreName + "\",")
                .AppendLine("\t\t\t\t\"android.injected.signing.key.password\" => ENV[\"KEYSTORE_KEY_PASSWORD\"]")
                .AppendLine("\t\t\t}")
                .AppendLine("\t\t)")
                .AppendLine("\t\tupload_to_play_store(")
                .AppendLine("\t\t\ttrack: 'alpha',")
                .AppendLine("\t\t\tpackage_name: '" + app.AndroidAppId + "',")
                .AppendLine("\t\t\tapk: './Builds/Android/" + app.Name + "/build/outputs/apk/release/" + app.Name + "-release.apk',")
                .AppendLine("\t\t\tjson_key: '/Users/buildagent/Documents/Certificates/Alrenor-Android/android-key.json'")
                .AppendLine("\t\t)")
                .AppendLine("\tend")
                .AppendLine("end");

            // The fastlane directory must already exist, or File.WriteAllText throws
            // DirectoryNotFoundException.
            File.WriteAllText(fastFilePath, fastFile.ToString());
        }

        public static void CreateAppFile(string appId, string appleId, string itcTeamId, string teamId, string path = "fastlane/Appfile")
        {
            var appFile = new StringBuilder();

            // Each line has the form key("value"). For example, appId com.example.game becomes
            // app_identifier("com.example.game").
            appFile.AppendFormat("app_identifier(\"{0}\")\n", appId )
                .AppendFormat("apple_id(\"{0}\")\n", appleId )
                .AppendFormat("itc_team_id(\"{0}\")\n", itcTeamId )
                .AppendFormat("team_id(\"{0}\")\n", teamId );

            File.WriteAllText(path, appFile.ToString());
        }
    }
}
