namespace ClearTerminal.Properties
{
    /// <summary>
    /// Strongly-typed access to the images in Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new System.Resources.ResourceManager("ClearTerminal.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static System.Drawing.Bitmap pause_image
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("pause_image", resourceCulture); }
        }

        internal static System.Drawing.Bitmap play_image
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("play_image", resourceCulture); }
        }

        internal static System.Drawing.Bitmap garberex_logo
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("garberex_logo", resourceCulture); }
        }

        internal static System.Drawing.Bitmap ASCII
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ASCII", resourceCulture); }
        }

        internal static System.Drawing.Bitmap binary
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("binary", resourceCulture); }
        }

        internal static System.Drawing.Bitmap ElviRioLarge
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ElviRioLarge", resourceCulture); }
        }

        internal static System.Drawing.Bitmap ClearOs
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ClearOs", resourceCulture); }
        }

        internal static System.Drawing.Bitmap ClearLink
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ClearLink", resourceCulture); }
        }

        internal static System.Drawing.Bitmap ClearComm
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ClearComm", resourceCulture); }
        }

        internal static System.Drawing.Bitmap ClearUsb
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ClearUsb", resourceCulture); }
        }
    }
}
