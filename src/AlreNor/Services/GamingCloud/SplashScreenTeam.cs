/*
 * Describes the splash screen for each build team: portrait and landscape image paths under the
 * shell's splash screen asset folder, plus a background color. There is one shared static instance
 * per team.
 */
using UnityEngine;

namespace AlreNor.Services.GamingCloud
{
    public class SplashScreenTeam
    {
        public string PortraitPath { get; private set; }
        public string LandscapePath { get; private set; }
        public Color BackgroundColor { get; private set; }

        /// <summary>
        /// The constructor is private, so only the static instances below exist. Each file name is
        /// prefixed with the folder path, e.g. "AlreNor.png" becomes
        /// Assets/Shell/Sources/SplashScreens/AlreNor.png.
        /// </summary>
        private SplashScreenTeam(
            string portraitPath,
            string landscapePath,
            Color backgroundColor)
        {
            PortraitPath = "Assets/Shell/Sources/SplashScreens/" + portraitPath;
            LandscapePath = "Assets/Shell/Sources/SplashScreens/" + landscapePath;
            BackgroundColor = backgroundColor;
        }

        /// <summary>
        /// Every team uses the same image for both orientations; only PeldeLix has a white
        /// background.
        /// </summary>
        public static SplashScreenTeam WeldeTo = new SplashScreenTeam("WeldeTo.png", "WeldeTo.png", Color.black);
        public static SplashScreenTeam PeldeLix = new SplashScreenTeam("PeldeLix.png", "PeldeLix.png", Color.white);
        public static SplashScreenTeam SolvoTra = new SplashScreenTeam("SolvoTra.png", "SolvoTra.png", Color.black);
        public static SplashScreenTeam PelroLio = new SplashScreenTeam("PelroLio.png", "PelroLio.png", Color.black);
        public static SplashScreenTeam AlreNor = new SplashScreenTeam("AlreNor.png", "AlreNor.png", Color.black);
        public static SplashScreenTeam TalreRo = new SplashScreenTeam("TalreRo.png", "TalreRo.png", Color.black);
        public static SplashScreenTeam SelroDex = new SplashScreenTeam("SelroDex.png", "SelroDex.png", Color.black);
        public static SplashScreenTeam BrivoLio = new SplashScreenTeam("GalriTec.png", "GalriTec.png", Color.black);
    }
}
