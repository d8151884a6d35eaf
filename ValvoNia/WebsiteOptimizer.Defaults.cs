namespace ValvoNia
{
    public partial class WebsiteOptimizer
    {
        /// <summary>An optimizer with no site yet, as a fresh screen and XmlSerializer need it.</summary>
        public WebsiteOptimizer()
        {
        }
    }
}
