namespace ValvoNia.Common.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ValvoNia.Common.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string AppTitle {
            get {
                return ResourceManager.GetString("AppTitle", resourceCulture);
            }
        }

        internal static string DetailsDetailsExplain {
            get {
                return ResourceManager.GetString("DetailsDetailsExplain", resourceCulture);
            }
        }

        internal static string UtilsNoItemsExportWarning {
            get {
                return ResourceManager.GetString("UtilsNoItemsExportWarning", resourceCulture);
            }
        }

        internal static string UtilsCsvFilesExtension {
            get {
                return ResourceManager.GetString("UtilsCsvFilesExtension", resourceCulture);
            }
        }

        internal static string CsvFileExtension {
            get {
                return ResourceManager.GetString("CsvFileExtension", resourceCulture);
            }
        }

        internal static string RankingDefaultLanguage {
            get {
                return ResourceManager.GetString("RankingDefaultLanguage", resourceCulture);
            }
        }

        internal static string RankingDefaultLocation {
            get {
                return ResourceManager.GetString("RankingDefaultLocation", resourceCulture);
            }
        }
    }
}
