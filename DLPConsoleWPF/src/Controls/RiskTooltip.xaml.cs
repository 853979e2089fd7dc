/*
 * Shows a tooltip for a share risk icon. The share risk level comes from the file name of the icon
 * image the tooltip is placed on, and the access risk level comes from that image's data context.
 * OnOpened maps both levels, from 0 (low) to 2 (high), into the text, colour and description
 * arrays and fills the named text blocks. For a low-risk icon the opening event is marked handled,
 * and the tooltip is collapsed once it opens. The attached Tooltip property is stored on an
 * element's first visual child, which must be an Image, and its change callback gives that image a
 * new RiskTooltip.
 */
using DLPConsoleWPF.Dialogs.AddTargetDialog;
using DLPConsoleWPF.HostGrid;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace DLPConsoleWPF.Controls
{
    /// <summary>
    /// The risk an icon shows: the share's own risk or its access risk.
    /// </summary>
    public enum RiskType
    {
        ShareRisk,
        AccessRisk
    }

    public partial class RiskTooltip : ToolTip
    {
        private RiskType riskType;
        /// <summary>
        /// Level names indexed by share risk from 0 to 2; the entry for low is left empty.
        /// </summary>
        private readonly string[] riskText = new string[] { "", "Medium", "High" };
        /// <summary>
        /// Access risk names, also indexed from 0 to 2.
        /// </summary>
        private readonly string[] accessRiskText = new string[] { "Low", "Medium", "High" };
        /// <summary>
        /// Text colour for each share risk level, indexed in the same way.
        /// </summary>
        private readonly Color[] riskColor = new Color[] { Colors.Green, Colors.Yellow, Colors.Red };
        /// <summary>
        /// Indexed as [share risk, access risk]; the row for low share risk holds only empty
        /// strings.
        /// </summary>
        private readonly string[,] riskDescriptions = new string[,] { { "", "", "" },
                                                                      { "The share is protected but there is a large quantity of content that may contain sensitive data",
                                                                        "The share is not well protected and there is some content that may contain sensitive data",
                                                                        "Data may be at risk because the share is unprotected." },
                                                                      { "The share is protected but there is a large quantity of content that is classified as high risk",
                                                                        "The share is not well protected and there is a large quantity of content that is classified as high risk",
                                                                        "High risk data resides on this share and the share is unprotected.  This should be scanned immediately."}
                                                                    };
        /// <summary>
        /// Used instead of the two-level table when no access risk level was found.
        /// </summary>
        private readonly string[] shareRiskDescriptions = new string[] { "", 
                                                                         "This share is poorly protected. A large number of users can access the share.",
                                                                         "This share is unprotected. Anyone can access this share."};

        /// <summary>
        /// Stores the kind of risk and subscribes to the opening event; the attached property's
        /// change callback decides which kind is passed in.
        /// </summary>
        public RiskTooltip(RiskType type = RiskType.ShareRisk)
        {
            riskType = type;

            InitializeComponent();

            this.ToolTipOpening += new ToolTipEventHandler(RiskTooltip_ToolTipOpening);
        }

        /// <summary>
        /// Reads the icon's image path through the Popup that hosts this tooltip. Any failed cast
        /// or missing source is swallowed and leaves the path empty, which matches none of the icon
        /// names. For the low-risk icon the event is marked handled.
        /// </summary>
        private void RiskTooltip_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            string imageSourcePath = "";
            try
            {
                imageSourcePath = ((Image)((Popup)this.Parent).PlacementTarget).Source.ToString();
            }
            catch { }
            if (imageSourcePath.EndsWith("RiskLow.png"))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// A value of -1 means no level was found. Everything read from the placement target sits
        /// inside one try block, so a failing cast or a missing model leaves these defaults in
        /// place.
        /// </summary>
        protected override void OnOpened(RoutedEventArgs e)
        {
            var riskLevel = -1;
            string path = "";
            int accessRiskLevel = -1;
            bool isProfiled = false;
            try
            {
                path = ((Image)((Popup)this.Parent).PlacementTarget).Source.ToString();

                var dataContextValue = ((FrameworkElement)((Popup)this.Parent).PlacementTarget).DataContext;
                // Each supported model type supplies an access risk level, and string levels that
                // fail to parse stay at -1. isProfiled is set to true when the model reports no
                // profile, that is, a null SerializedProfile or an IsProfiled of false.
                if (dataContextValue is DLPConsoleWPF.Screens.HostProfile.ProfiledShareViewModel)
                {
                    DLPConsoleWPF.Screens.HostProfile.ProfiledShareViewModel model = dataContextValue as DLPConsoleWPF.Screens.HostProfile.ProfiledShareViewModel;
                    if(model != null && model.Share != null)
                    {
                        accessRiskLevel = (int)model.Share.AccessRisk;
                    }
                    if (model.Share.SerializedProfile == null)
                    {
                        isProfiled = true;
                    }
                }
                else if(dataContextValue is DLPConsoleWPF.Screens.DataGridPointByShares)
                {
                    DLPConsoleWPF.Screens.DataGridPointByShares model = dataContextValue as DLPConsoleWPF.Screens.DataGridPointByShares;
                    if (model != null && !string.IsNullOrEmpty(model.AccessRisk))
                    {
                        if(!int.TryParse(model.AccessRisk, out accessRiskLevel))
                        {
                            accessRiskLevel = -1;
                        }
                    }
                    if (!model.IsProfiled)
                    {
                        isProfiled = true;
                    }
                }
                else if (dataContextValue is DLPConsoleWPF.Screens.HostSummaryViewModel.DataGridPointByShares)
                {
                    DLPConsoleWPF.Screens.HostSummaryViewModel.DataGridPointByShares model = dataContextValue as DLPConsoleWPF.Screens.HostSummaryViewModel.DataGridPointByShares;
                    if (model != null && !string.IsNullOrEmpty(model.AccessRisk))
                    {
                        if (!int.TryParse(model.AccessRisk, out accessRiskLevel))
                        {
                            accessRiskLevel = -1;
                        }
                    }
                    if (!model.IsProfiled)
                    {
                        isProfiled = true;
                    }
                }
                else if (dataContextValue is ShareDetailModel)
                {
                    ShareDetailModel model = dataContextValue as ShareDetailModel;
                    if (model != null)
                    {
                        accessRiskLevel = model.AccessRisk;
                    }
                    if (!model.IsProfiled)
                    {
                        isProfiled = true;
                    }
                }
                else if (dataContextValue is ShareViewModel)
                {
                    ShareViewModel model = dataContextValue as ShareViewModel;
                    if (model != null)
                    {
                        accessRiskLevel = (int)model.AccessRisk;
                    }
                    if (!model.IsProfiled)
                    {
                        isProfiled = true;
                    }
                }
            }
            catch { }
            // The icon file name sets the share risk: 1 for medium, 2 for high and 0 for low. The
            // arrays below are indexed by this level, so it must be between 0 and 2 from here on.
            if (path.EndsWith("RiskMedium.png"))
            {
                riskLevel = 1;
            }
            else if (path.EndsWith("RiskHigh.png"))
            {
                riskLevel = 2;
                // A high-risk share with isProfiled set shows a fixed message with no access risk
                // line and returns before the rest of the method runs.
                if (isProfiled)
                {
                    this.riskTB.Foreground = new SolidColorBrush(riskColor[riskLevel]);
                    this.riskTB.Text = riskText[riskLevel];
                    this.acc_riskSP.Visibility = Visibility.Collapsed;
                    this.description.Text = "The share is not properly protected and should be profiled as soon as possible to better calculate actual risk";
                    return;
                }
            }
            else  if (path.EndsWith("RiskLow.png"))
            {
                riskLevel = 0;
            }
            this.riskTB.Foreground = new SolidColorBrush(riskColor[riskLevel]);
            this.riskTB.Text = riskText[riskLevel];


            // The access risk line is shown only for levels 0 to 2.
            if (accessRiskLevel >= 0 && accessRiskLevel <= 2)
            {
                this.acc_riskTB.Text = accessRiskText[accessRiskLevel];
                this.acc_riskSP.Visibility = Visibility.Visible;
            }
            else
            {
                this.acc_riskSP.Visibility = Visibility.Collapsed;
            }

            // Example: a medium icon (1) with access risk 2 picks riskDescriptions[1, 2], the text
            // about an unprotected share.
            if (accessRiskLevel > -1)
            {
                this.description.Text = riskDescriptions[riskLevel, accessRiskLevel];
            }
            else
            {
                this.description.Text = shareRiskDescriptions[riskLevel];
            }
            base.OnOpened(e);
            // A low-risk icon, whose text and description entries are empty, is collapsed after
            // the tooltip opens.
            if(riskLevel == 0){
                Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// An attached property that holds the tooltip kind by name; its default is "ShareRisk".
        /// </summary>
        public static readonly DependencyProperty TooltipProperty = DependencyProperty.RegisterAttached("Tooltip",
            typeof(object), typeof(RiskTooltip), new FrameworkPropertyMetadata("ShareRisk", TooltipPropertyChanged));

        /// <summary>
        /// Replaces the Image's tooltip with a new RiskTooltip each time the value changes, so the
        /// sender must be an Image. Only the string "AccessRisk" gives the access kind; any other
        /// value gives the share kind.
        /// </summary>
        private static void TooltipPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (RiskType.AccessRisk.ToString().Equals( e.NewValue))
            {
                ((Image)sender).ToolTip = new RiskTooltip(RiskType.AccessRisk);
            }
            else
            {
                ((Image)sender).ToolTip = new RiskTooltip(RiskType.ShareRisk);
            }
        }

        /// <summary>
        /// Reads the value from the first visual child of dp rather than from dp itself, and casts
        /// it to string.
        /// </summary>
        public static string GetTooltip(DependencyObject dp)
        {
            var child = VisualTreeHelper.GetChild(dp, 0);
            return (string)child.GetValue(TooltipProperty);
        }

        /// <summary>
        /// Writes the value to the first visual child of dp, which triggers TooltipPropertyChanged
        /// on that child.
        /// </summary>
        public static void SetTooltip(DependencyObject dp, string value)
        {
            var child = VisualTreeHelper.GetChild(dp, 0);
            child.SetValue(TooltipProperty, value);
        }
    }
}
