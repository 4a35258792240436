namespace ReviLink2k25n.Properties
{
    /// <summary>
    /// Strongly typed access to the images in Properties/Resources.resx (blank placeholders in
    /// Resources/).
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("ReviLink2k25n.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap NuovoParametro
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("NuovoParametro"); }
        }

        internal static global::System.Drawing.Bitmap EliminaParametro
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("EliminaParametro"); }
        }

        internal static global::System.Drawing.Bitmap SelezionaTutto
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("SelezionaTutto"); }
        }

        internal static global::System.Drawing.Bitmap DeselezionaTutto
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("DeselezionaTutto"); }
        }
    }
}
