/*
 * Maps each special Mode to the component type LevelBuilder adds to enable it and to a display
 * name for it.
 */
using System;
using System.Collections.Generic;

namespace LevelDesign.SpecialModes {
    public static class ModesUtils {
        /// <summary>
        /// Any Mode that can be chosen needs an entry here, or MakeItSpecial fails on the lookup.
        /// </summary>
        public static readonly Dictionary<Mode, Type> ModeMap = new Dictionary<Mode, Type> {
            {Mode.Big, typeof(GiantMode)},
            {Mode.Moon, typeof(MoonGravityMode)},
            {Mode.MegaJump, typeof(MegaJumpMode)},
            {Mode.BigHead, typeof(BigHeadMode)},
            {Mode.GoPro, typeof(GoProMode)},
        };

        public static readonly Dictionary<Mode, string> NameMap = new Dictionary<Mode, string> {
            {Mode.Big, "巨 人 模 式"},
            {Mode.Moon, "月 球 引 力"},
            {Mode.MegaJump, "非 常 跳 跃"},
            {Mode.BigHead, "大 头 模 式"},
            {Mode.GoPro, "全 景 模 式"},
        };
    }
}
