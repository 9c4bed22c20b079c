/*
 * Builds the folder images for an ImageList. For each image slot it loads an embedded resource,
 * and PNG resources are recoloured so that marked pixels show a colour chosen by due status while
 * masked pixels turn transparent. The list holds three blocks of NumColours images, for closed,
 * open and selected folders, and IconIndex turns a status and a folder type into a position in
 * that layout. LoadImageList must therefore fill an initially empty list before any IconIndex
 * result is used.
 */
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;
using ConsoleSettings;

namespace SyneRio
{
    public class IconImageDriver
    {
        /// <summary>
        /// Due colour on CLSDFOLD.png
        /// </summary>
        const int DEF_FOLDER_COLOUR = -65536;

        /// <summary>
        /// Transparent colour on CLSDFOLD.png, BIGFOLD.png, OPENFOLD.png
        /// </summary>
        const int TRANSPARENT_MASK = -65794;

        /// <summary>
        /// Passes the status number and a per-status colour to FileDueColours.getDueColour and
        /// returns whatever it gives; imgClear, imgTransparent and MAX_COLOURS match no case and
        /// get Color.Transparent.
        /// </summary>
        public static Color getIconColour(FileDueStatus requested_color)
        {
            Color new_colour = Color.Transparent;
            int def_idx = (int)requested_color;
            switch (requested_color)
            {
                case FileDueStatus.imgQueueEmpty:
                    new_colour = FileDueColours.getDueColour(def_idx, Color.Yellow);
                    break;
                
                case FileDueStatus.imgNoPriority:
                    new_colour = FileDueColours.getDueColour(def_idx, Color.Green);
                    break;
                
                case FileDueStatus.imgOverdue:
                    new_colour = FileDueColours.getDueColour(def_idx, Color.Purple);
                    break;
                
                case FileDueStatus.imgUrgent:
                    new_colour = FileDueColours.getDueColour(def_idx, Color.Red);
                    break;
                
                case FileDueStatus.imgRequiredToday:
                    new_colour = FileDueColours.getDueColour(def_idx, Color.Cyan);
                    break;
                
                case FileDueStatus.imgRequired4Hours:
                    new_colour = FileDueColours.getDueColour(def_idx, Color.RoyalBlue);
                    break;
            }
            return new_colour;
        }

        /// <summary>
        /// Works on a copy made by new Bitmap(src), so src is left as it was. Each pixel is
        /// compared by its ARGB value: an exact match with DEF_FOLDER_COLOUR takes new_colour, a
        /// match with TRANSPARENT_MASK becomes transparent, and every other pixel is kept.
        /// </summary>
        public static Bitmap changeBitmapColour(Bitmap src, Color new_colour)
        {
            Bitmap new_bitmap = new Bitmap(src);
            for (int wdx = 0; wdx < new_bitmap.Width; wdx++)
            {
                for (int hdx = 0; hdx < new_bitmap.Height; hdx++)
                {
                    int col = new_bitmap.GetPixel(wdx, hdx).ToArgb();
                    if (col == DEF_FOLDER_COLOUR)
                    {
                        new_bitmap.SetPixel(wdx, hdx, new_colour);
                    }
                    else if (col == TRANSPARENT_MASK)
                    {
                        new_bitmap.SetPixel(wdx, hdx, Color.Transparent);
                    }

                }
            }
            return new_bitmap;
        }

        /// <summary>
        /// Three rows of NumColours (7) names, one row per IconType in enum order; the last entry
        /// of each row fills the imgTransparent slot (index 6) with an ICO resource.
        /// </summary>
        static string[] ImageNames = { "CLSDFOLD.png", "CLSDFOLD.png", "CLSDFOLD.png", "CLSDFOLD.png", "CLSDFOLD.png", "CLSDFOLD.png", "CLSDFOLD_White.ICO",
                                       "OPENFOLD.png", "OPENFOLD.png", "OPENFOLD.png", "OPENFOLD.png", "OPENFOLD.png", "OPENFOLD.png", "CLSDFOLD_White.ICO",
                                       "BIGFOLD.png", "BIGFOLD.png", "BIGFOLD.png", "BIGFOLD.png", "BIGFOLD.png", "BIGFOLD.png", "CLSDFOLD_White.ICO"};


        public static int NumColours
        {
            get
            {
                // MAX_COLOURS is 7 because imgQueueEmpty starts at 0 after imgClear = -1, so the
                // count excludes imgClear.
                return (int)FileDueStatus.MAX_COLOURS;
            }
        }

        public enum FileDueStatus
        {
            imgClear = -1,
            imgQueueEmpty,
            imgNoPriority,
            imgOverdue,
            imgUrgent,
            imgRequiredToday,
            imgRequired4Hours,
            imgTransparent,
            MAX_COLOURS
        }

        public enum IconType
        {
            ClosedFolder,
            OpenFolder,
            SelectedFolder
        }
        
        /// <summary>
        /// Adds one block of NumColours per folder type: for example, imgUrgent (3) as an
        /// OpenFolder gives 3 + 7 = 10, and as a SelectedFolder gives 3 + 14 = 17.
        /// </summary>
        public static int IconIndex(FileDueStatus colour, IconType open_closed)
        {
             int img_idx = (int)colour;
            switch (open_closed)
            {
                    case IconType.OpenFolder :
                    img_idx += NumColours;
                     break;
                 case IconType.SelectedFolder:
                     img_idx += NumColours * 2;
                     break;
                     
            }
            return img_idx;
        }
        
        /// <summary>
        /// Each position idx gets status idx % 7, so positions 0, 7 and 14 all use imgQueueEmpty.
        /// Any exception stops the loop and yields false, leaving the images already added in the
        /// list.
        /// </summary>
        public static bool LoadImageList(ImageList list)
        {
            bool result = false;
            try
            {
                for (int idx = 0; idx < ImageNames.Length; idx++)
                {
                    int colour_id = idx % NumColours;
                    list.Images.Add(GetEmbeddedImage(ImageNames[idx], (FileDueStatus)colour_id));
                }
                result = true;
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// First tries to read the resource as an icon, which succeeds for the ICO entries. A PNG
        /// throws, and the catch reloads it as a bitmap, recolours it for the given status and
        /// turns it into an icon through an HICON handle. A missing resource fails in the catch
        /// too, and that exception reaches LoadImageList.
        /// </summary>
        private static Icon GetEmbeddedImage(string image_name, FileDueStatus colour)
        {

            try 
            {
                return new Icon(Assembly.GetExecutingAssembly().
                                GetManifestResourceStream("SyneRio.Icons."+image_name));
            }
            catch
            {
                Bitmap icon = new Bitmap(Assembly.GetExecutingAssembly().
                    GetManifestResourceStream("SyneRio.Icons." + image_name));

                icon = changeBitmapColour(icon, getIconColour(colour));
                Icon new_icon = Icon.FromHandle(icon.GetHicon());

                return new_icon;
            }
        }
    }
}
