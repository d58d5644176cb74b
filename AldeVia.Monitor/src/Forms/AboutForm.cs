namespace AldeVia.Monitor.Forms
{
    /// <summary>
    /// The product, its maker and the version.
    /// </summary>
    public partial class AboutForm : Form
    {
        public AboutForm()
        {
            InitializeComponent();
        }
    }
}
