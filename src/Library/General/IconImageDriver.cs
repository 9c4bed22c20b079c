/*
 * Chooses colours for file due-status folder icons and builds an ImageList of recoloured folder
 * images. LoadImageList walks ImageNames, which holds three groups of seven entries (closed, open
 * and big folder), and loads each entry through GetEmbeddedImage with a status taken from its
 * position within its group. IconIndex later maps a status and an icon type back to that same
 * position. When an embedded resource cannot be read as an icon, it is read as a bitmap instead,
 * its marker pixels are recoloured by changeBitmapColour with the colour from getIconColour, and
 * the result is turned into an icon.
 */
using System.Drawing;
using System.Reflection;

namespace SyneRio.Library.General
{
    public class IconImageDriver
    {
        public static Color getIconColour(Enums.FileDueStatus requested_color)
        {
            // Statuses not handled by the switch below return Transparent.
            Color new_colour = Color.Transparent;
            // The status's numeric value is passed, with a fallback colour chosen per case, to
            // ConsoleSetting.FileDueColours.getDueColour.
            int colour_index = (int)requested_color;

            switch (requested_color)
            {
                case Enums.FileDueStatus.imgQueueEmpty:
                    new_colour = ConsoleSetting.FileDueColours.getDueColour(colour_index, Color.Yellow);
                    break;
                case Enums.FileDueStatus.imgNoPriority:
                    new_colour = ConsoleSetting.FileDueColours.getDueColour(colour_index, Color.Green);
                    break;
                case Enums.FileDueStatus.imgOverdue:
                    new_colour = ConsoleSetting.FileDueColours.getDueColour(colour_index, Color.Purple);
                    break;
                case Enums.FileDueStatus.imgUrgent:
                    new_colour = ConsoleSetting.FileDueColours.getDueColour(colour_index, Color.Red);
                    break;
                case Enums.FileDueStatus.imgRequiredToday:
                    new_colour = ConsoleSetting.FileDueColours.getDueColour(colour_index, Color.Cyan);
                    break;
                case Enums.FileDueStatus.imgRequired4Hours:
                    new_colour = ConsoleSetting.FileDueColours.getDueColour(colour_index, Color.RoyalBlue);
                    break;
            }
            return new_colour;
        }

        /// <summary>
        /// These are compared against ToArgb results in changeBitmapColour: a pixel equal to
        /// DEF_FOLDER_COLOUR takes the requested colour, a pixel equal to TRANSPARENT_MASK becomes
        /// transparent, and every other pixel is kept.
        /// </summary>
        private const int DEF_FOLDER_COLOUR = unchecked((int)0xffff0000);
        private const int TRANSPARENT_MASK = unchecked((int)0xfffefefe);

        public static Bitmap changeBitmapColour(Bitmap src, Color new_colour)
        {
            // Works on a copy, so src is left unchanged and the caller gets a separate bitmap.
            Bitmap new_bitmap = new Bitmap(src);

            // Iterate the whole image by coordinations and get the color
            for (int i = 0; i < new_bitmap.Width; i++)
            {
                for (int j = 0; j < new_bitmap.Height; j++)
                {
                    int argb = new_bitmap.GetPixel(i, j).ToArgb();

                    if (argb == DEF_FOLDER_COLOUR)
                    {
                        new_bitmap.SetPixel(i, j, new_colour);
                    }
                    else if (argb == TRANSPARENT_MASK)
                    {
                        new_bitmap.SetPixel(i, j, Color.Transparent);
                    }
                }
            }

            return new_bitmap;
        }

        /// <summary>
        /// Order matters: entry i is loaded with status i % NumColours, and IconIndex adds 0,
        /// NumColours or twice NumColours by icon type, so each group must hold exactly NumColours
        /// entries.
        /// </summary>
        private static string[] ImageNames =
        {
            // Colour list
            "CLSDFOLD.png",
            "CLSDFOLD.png",
            "CLSDFOLD.png",
            "CLSDFOLD.png",
            "CLSDFOLD.png",
            "CLSDFOLD.png",
            "CLSDFOLD_White.ICO",
            // Colour list
            "OPENFOLD.png",
            "OPENFOLD.png",
            "OPENFOLD.png",
            "OPENFOLD.png",
            "OPENFOLD.png",
            "OPENFOLD.png",
            "CLSDFOLD_White.ICO",
            // Colour list
            "BIGFOLD.png",
            "BIGFOLD.png",
            "BIGFOLD.png",
            "BIGFOLD.png",
            "BIGFOLD.png",
            "BIGFOLD.png",
            "CLSDFOLD_White.ICO"
        };

        /// <summary>
        /// Group size of ImageNames; it must match the number of entries in each group there.
        /// </summary>
        public static int NumColours
        {
            get { return 7; }
        }

        /// <summary>
        /// Example: a status with value 2 and IconType.OpenFolder gives 2 + 7 = 9, the entry
        /// LoadImageList loaded from OPENFOLD.png with status 2; SelectedFolder lands in the
        /// BIGFOLD group, and any other icon type keeps the plain status value in the closed group.
        /// </summary>
        public static int IconIndex(Enums.FileDueStatus colour, Enums.IconType open_closed)
        {
            int image_index = (int)colour;

            switch (open_closed)
            {
                case SyneRio.Library.General.Enums.IconType.OpenFolder:
                    image_index += IconImageDriver.NumColours;
                    break;
                case SyneRio.Library.General.Enums.IconType.SelectedFolder:
                    image_index += (IconImageDriver.NumColours * 2);
                    break;
            }

            return image_index;
        }

        public static bool LoadImageList(System.Windows.Forms.ImageList list)
        {
            bool succeeded = false;

            // Any exception while adding ends the loop and the method returns false; images added
            // before it stay in the list.
            try
            {
                // 7 copies of each icon
                for (int i = 0; i < IconImageDriver.ImageNames.Length; i++)
                {
                    // Example: i = 9 gives colour index 2, the same slot IconIndex computes for
                    // that status in the second group.
                    int col_index = (i % IconImageDriver.NumColours);
                    list.Images.Add(GetEmbeddedImage(ImageNames[i], (Enums.FileDueStatus)col_index));
                }
                
                succeeded = true;
            }
            catch { }
            
            return succeeded;
        }

        private static Icon GetEmbeddedImage(string image_name, Enums.FileDueStatus colour)
        {
            const string image_root = "SyneRio.Icons.";

            try
            {
                
                // Resource names are the image_root prefix followed by the file name from
                // ImageNames.
                return new Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(image_root + image_name));
            }
            catch
            {
                // If the stream cannot be built into an Icon, the same resource is read again as a
                // Bitmap, recoloured for the status, and wrapped through GetHicon.
                return Icon.FromHandle(changeBitmapColour(new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(image_root + image_name)),
                    getIconColour(colour)).GetHicon());
            }
        }
    }
}
