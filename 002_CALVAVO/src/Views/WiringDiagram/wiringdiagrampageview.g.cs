#pragma warning disable 1591

namespace CALVAVO.Views.WiringDiagram {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;
    using System.Windows.Shell;
    using CALVAVO.Controls;
    using CALVAVO.Converters;
    using CALVAVO.Views.WiringDiagram.Dialogs;
    
    
    /// <summary>
    /// WiringDiagramPageView
    /// </summary>
    public partial class WiringDiagramPageView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        internal CALVAVO.Views.WiringDiagram.WiringDiagramPageView wiringPage;
        
        internal System.Windows.Controls.ScrollViewer scrollWrap;
        
        internal System.Windows.Controls.Viewbox viewBoxWiring;
        
        internal System.Windows.Controls.Grid WiringMaster;
        
        internal System.Windows.Controls.Grid moduleGrid;
        
        internal System.Windows.Controls.Border LegendBorder;
        
        internal System.Windows.Controls.Image largeImage;
        
        internal CALVAVO.Controls.TranslatedText partNumber;
        
        private bool _contentLoaded;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/CALVAVO;component/views/wiringdiagram/wiringdiagrampageview.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\Views\WiringDiagram\WiringDiagramPageView.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.wiringPage = ((CALVAVO.Views.WiringDiagram.WiringDiagramPageView)(target));
            return;
            case 2:
            this.scrollWrap = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 3:
            this.viewBoxWiring = ((System.Windows.Controls.Viewbox)(target));
            return;
            case 4:
            this.WiringMaster = ((System.Windows.Controls.Grid)(target));
            return;
            case 5:
            this.moduleGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 6:
            this.LegendBorder = ((System.Windows.Controls.Border)(target));
            return;
            case 7:
            this.largeImage = ((System.Windows.Controls.Image)(target));
            return;
            case 8:
            this.partNumber = ((CALVAVO.Controls.TranslatedText)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
