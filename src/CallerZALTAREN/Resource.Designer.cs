#pragma warning disable 1591
namespace CallerZALTAREN {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.1.111")]
    public partial class Resource {
        
        static Resource() {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }
        
        public static void UpdateIdValues() {
        }
        
        public partial class Drawable {
            
            // aapt resource value: 0x7F020000
            public const int icons8_config_64px = 2130837504;
            
            // aapt resource value: 0x7F020001
            public const int ZALTARENSmall = 2130837505;
            
            static Drawable() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Drawable() {
            }
        }
        
        public partial class Id {
            
            // aapt resource value: 0x7F070004
            public const int Checkbox1 = 2131165188;
            
            // aapt resource value: 0x7F070005
            public const int Checkbox1Tekst = 2131165189;
            
            // aapt resource value: 0x7F070006
            public const int Checkbox2 = 2131165190;
            
            // aapt resource value: 0x7F070007
            public const int Checkbox2Tekst = 2131165191;
            
            // aapt resource value: 0x7F07000B
            public const int Log = 2131165195;
            
            // aapt resource value: 0x7F070000
            public const int NazwaSerweraLayout = 2131165184;
            
            // aapt resource value: 0x7F070001
            public const int NazwaSerweraText = 2131165185;
            
            // aapt resource value: 0x7F070002
            public const int PortLayout = 2131165186;
            
            // aapt resource value: 0x7F070003
            public const int PortText = 2131165187;
            
            // aapt resource value: 0x7F070009
            public const int PrzyciskTest = 2131165193;
            
            // aapt resource value: 0x7F070008
            public const int PrzyciskZapisz = 2131165192;
            
            // aapt resource value: 0x7F07000C
            public const int akcja_konfiguracja = 2131165196;
            
            // aapt resource value: 0x7F07000A
            public const int toolbar = 2131165194;
            
            static Id() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Id() {
            }
        }
        
        public partial class Layout {
            
            // aapt resource value: 0x7F030000
            public const int activity_konfiguracja = 2130903040;
            
            // aapt resource value: 0x7F030001
            public const int activity_main = 2130903041;
            
            static Layout() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Layout() {
            }
        }
        
        public partial class Menu {
            
            // aapt resource value: 0x7F060000
            public const int menu_main = 2131099648;
            
            static Menu() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Menu() {
            }
        }
        
        public partial class String {
            
            // aapt resource value: 0x7F050000
            public const int app_name = 2131034112;
            
            static String() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private String() {
            }
        }
        
        public partial class Style {
            
            // aapt resource value: 0x7F040002
            public const int AppTheme = 2130968578;
            
            // aapt resource value: 0x7F040003
            public const int AppTheme_NoActionBar = 2130968579;
            
            static Style() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }
        }
    }
}
#pragma warning restore 1591
