using System.Drawing;

namespace ExemploDarumaFramework_SAT_CSharp.Properties
{
    /// <summary>
    /// Resources of the SAT window. The background art b_sat is missing: a blank placeholder
    /// bitmap stands in for it.
    /// </summary>
    internal class Resources
    {
        internal static Bitmap b_sat
        {
            get
            {
                Bitmap bitmap = new Bitmap(718, 433);
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                }
                return bitmap;
            }
        }
    }
}
