namespace C1.Silverlight.MediaPlayer.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class C1_Silverlight_MediaPlayer : C1.Silverlight.Resources.Common<C1_Silverlight_MediaPlayer> {
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string ChapterListToolTip {
            get {
                return ResourceManager.GetString("ChapterListToolTip", resourceCulture);
            }
        }

        public static string FullScreenToolTip {
            get {
                return ResourceManager.GetString("FullScreenToolTip", resourceCulture);
            }
        }

        public static string ItemListToolTip {
            get {
                return ResourceManager.GetString("ItemListToolTip", resourceCulture);
            }
        }

        public static string LoopToolTip {
            get {
                return ResourceManager.GetString("LoopToolTip", resourceCulture);
            }
        }

        public static string MuteToolTip {
            get {
                return ResourceManager.GetString("MuteToolTip", resourceCulture);
            }
        }

        public static string NextToolTip {
            get {
                return ResourceManager.GetString("NextToolTip", resourceCulture);
            }
        }

        public static string PlayPauseToolTip {
            get {
                return ResourceManager.GetString("PlayPauseToolTip", resourceCulture);
            }
        }

        public static string PreviousToolTip {
            get {
                return ResourceManager.GetString("PreviousToolTip", resourceCulture);
            }
        }

        public static string StopToolTip {
            get {
                return ResourceManager.GetString("StopToolTip", resourceCulture);
            }
        }

        public static string VolumeToolTip {
            get {
                return ResourceManager.GetString("VolumeToolTip", resourceCulture);
            }
        }
    }
}
