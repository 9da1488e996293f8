namespace ClientPlugins.Timelines.WebSource.Wizard
{
    /// <summary>
    /// Interaction logic for AddWebSourceTimelineView.xaml
    /// </summary>
    public partial class AddWebSourceTimelineView
    {
        public AddWebSourceTimelineView()
        {
            InitializeComponent();
        }
    }
}
