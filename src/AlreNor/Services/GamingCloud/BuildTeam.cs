/*
 * Defines a fixed set of build teams, each holding account identifiers, a build-company string and
 * a splash screen. FindBuildTeam and GetDictionary work only over orderedList. LoadApplication
 * waits for ApplicationController's selected application, then writes the fastlane Fastfile and
 * Appfile for it using this team's values.
 */
using System;
using System.Collections.Generic;
using RSG;
using AlreNor.Services.DevTools.FastFile;
using System.IO;
using AlreNor.Services.MetaGame.Shop;

namespace AlreNor.Services.GamingCloud
{
    public class BuildTeam
    {
        /// <summary>
        /// Teams built with six arguments give the build company explicitly as the second argument.
        /// </summary>
        private static readonly BuildTeam SolvoTra =
            new BuildTeam(
                "Nora Vale",
                "nora",
                "nora.vale@mail.example",
                "YOUR_ITC_TEAM_ID_1",
                "YOUR_TEAM_ID_1",
                SplashScreenTeam.SolvoTra
            );

        private static readonly BuildTeam PelroLio =
            new BuildTeam(
                "Owen Hart",
                "owen",
                "owen.hart@mail.example",
                "YOUR_ITC_TEAM_ID_2",
                "YOUR_TEAM_ID_2",
                SplashScreenTeam.PelroLio
            );

        private static readonly BuildTeam WeldeTo =
            new BuildTeam(
                "Felix Crane",
                "felix",
                "felix.crane@mail.example",
                "YOUR_ITC_TEAM_ID_3",
                "YOUR_TEAM_ID_3",
                SplashScreenTeam.WeldeTo
            );

        private static readonly BuildTeam TalreRo =
            new BuildTeam(
                "Milo Reyes",
                "milo",
                "milo.reyes@mail.example",
                "YOUR_ITC_TEAM_ID_4",
                "YOUR_TEAM_ID_4",
                SplashScreenTeam.TalreRo
            );

        private static readonly BuildTeam SelroDex =
            new BuildTeam(
                "Theo Brandt",
                "theo",
                "theo.brandt@mail.example",
                "YOUR_ITC_TEAM_ID_5",
                "YOUR_TEAM_ID_5",
                SplashScreenTeam.SelroDex
            );

        private static readonly BuildTeam BrivoLio =
            new BuildTeam(
                "Iris Kovac",
                "iris",
                "iris.kovac@mail.example",
                "YOUR_ITC_TEAM_ID_6",
                "YOUR_TEAM_ID_6",
                SplashScreenTeam.BrivoLio
            );

        /// <summary>
        /// Teams built with five arguments get their build company derived from the name by the
        /// shorter constructor.
        /// </summary>
        private static readonly BuildTeam PeldeLix =
            new BuildTeam(
                "PeldeLix",
                "builds@studio-one.example",
                "YOUR_ITC_TEAM_ID_7",
                "YOUR_TEAM_ID_7",
                SplashScreenTeam.PeldeLix
            );

        private static readonly BuildTeam AlreNor =
            new BuildTeam(
                "ALRENOR",
                "builds@studio-two.example",
                "YOUR_ITC_TEAM_ID_8",
                "YOUR_TEAM_ID_8",
                SplashScreenTeam.AlreNor
            );

        /// <summary>
        /// This is the only list FindBuildTeam and GetDictionary search, in this order; a team not
        /// listed here cannot be found by name.
        /// </summary>
        public static readonly List<BuildTeam> orderedList = new List<BuildTeam>
        {
            AlreNor,
            SolvoTra,
            WeldeTo,
            PelroLio,
            TalreRo,
            SelroDex,
            BrivoLio
        };

        /// <summary>
        /// Relative paths, resolved against the process working directory.
        /// </summary>
        private static string AppFilePath = "fastlane/Appfile";
        private static string FastFilePath = "fastlane/Fastfile";
        private static string FastFileDir = "fastlane";

        public string AppleId { get; private set; }
        public string ItcTeamId { get; private set; }
        public string TeamId { get; private set; }
        public string Name { get; private set; }
        public string BuildCompany { get; private set; }
        public SplashScreenTeam SplashScreen { get; private set; }

        /// <summary>
        /// Derives the build company by lower-casing the name and dropping spaces, e.g. "ALRENOR"
        /// gives "alrenor".
        /// </summary>
        private BuildTeam(
            string name,
            string appleId,
            string itcTeamId,
            string teamId,
            SplashScreenTeam splashScreen)
        : this(
            name, 
            String.Join("", name.ToLower().Split(' ')),
            appleId,
            itcTeamId,
            teamId,
            splashScreen
        )
        { }

        private BuildTeam(
            string name,
            string buildCompany,
            string appleId,
            string itcTeamId,
            string teamId,
            SplashScreenTeam splashScreen)
        {
            AppleId = appleId;
            ItcTeamId = itcTeamId;
            TeamId = teamId;
            Name = name;
            BuildCompany = buildCompany;
            SplashScreen = splashScreen;
        }

        /// <summary>
        /// Exact, case-sensitive match on Name that returns the first listed team. A null or
        /// unknown name returns null.
        /// </summary>
        public static BuildTeam FindBuildTeam(string name)
        {
            foreach(BuildTeam buildTeam in orderedList)
            {
                if (String.Equals(name, buildTeam.Name))
                {
                    return buildTeam;
                }
            }

            return null;
        }

        /// <summary>
        /// Maps each listed Name to itself; two teams with the same Name would make Add throw.
        /// </summary>
        public static Dictionary<string, string> GetDictionary()
        {
            var output = new Dictionary<string, string>();

            foreach (BuildTeam buildTeam in orderedList)
            {
                output.Add(buildTeam.Name, buildTeam.Name);
            }

            return output;
        }

        /// <summary>
        /// Resolves true once the fastlane files are written. It resolves false instead of
        /// rejecting when no application can be loaded or the writing throws.
        /// </summary>
        public IPromise<bool> LoadApplication()
        {
            return ApplicationController.GetSelectedApplication()
            .Then(application => {
                CreateFastLaneFiles(application);
                return true;
            })
            .Catch(err => {
                return false;
            });
        }

        /// <summary>
        /// Creates the fastlane folder first so both generators have a directory to write into. The
        /// Fastfile uses the build company; the Appfile pairs the application's AndroidAppId with
        /// this team's account identifiers.
        /// </summary>
        private void CreateFastLaneFiles(Application application)
        {
            if (!Directory.Exists(FastFileDir))
            {
                Directory.CreateDirectory(FastFileDir);
            }

            FastlaneFileGenerator.CreateFastFile(application, BuildCompany, FastFilePath);
            FastlaneFileGenerator.CreateAppFile(application.AndroidAppId, AppleId, ItcTeamId, TeamId, AppFilePath);
        }
    }
}
