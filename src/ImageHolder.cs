/*
 * Loads and builds the game's shared fonts, sounds and images into static fields, then hands them
 * out by index. LoadImages allocates the unit and terrain tables and reads the red unit images and
 * terrain overlays from files. It then builds darker terrain versions and, from the red images,
 * the other four colors and three lower opacities, so each step relies on the ones before it.
 * Every loader returns null on success or a message string on the first failure, and stops there.
 * After loading, the get and set methods index the color/size/alpha and terrain/light tables, and
 * DrawHealth and ArmyColorToBrush serve the drawing code.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Media;

namespace BattleMeister
{
    /// <summary>
    /// All state is static and filled by the load methods. Until LoadImages has allocated the
    /// tables, any get or set call indexes a null array and throws NullReferenceException.
    /// </summary>
    public static class ImageHolder
    {
        /// <summary>
        /// In each of these enums the NUM_ member is a count used as an array dimension, not a
        /// usable value. Passing it, or INVALID, to a table accessor indexes past the end and
        /// throws IndexOutOfRangeException, except in getTerrainBitmap, which checks first.
        /// </summary>
        public enum TerrainLight { LIGHT_100 = 0, LIGHT_75 = 1, LIGHT_50 = 2, DARK_50 = 3, NUM_LIGHTS = 4 };
        public enum ArmySize { TINY = 0, SMALL = 1, MEDIUM = 2, LARGE = 3, HUGE = 4, NUM_ARMYSIZES = 5, INVALID = 6 };
        public enum ArmyColor { YELLOW = 0, RED = 1, WHITE = 2, GRAY = 3, CYAN = 4, NUM_SIDES = 5, INVALID = 6 };
        public enum ArmyAlpha { ALPHA_100 = 0, ALPHA_75 = 1, ALPHA_50 = 2, ALPHA_25 = 3, NUM_ALPHAS = 4, INVALID = 5 };

        public const int HEALTH_LENGTH = 36;
        public const int UNIT_WIDTH = 40;
        public const int UNIT_HEIGHT = 40;

        private static Bitmap[,] terrainBitmap; // Terrain type vs light
        private static Bitmap forestBitmap;
        private static Bitmap roughBitmap;
        private static Bitmap capitalBitmap;
        private static Bitmap townBitmap;

        /// <summary>
        /// These two public bitmaps are filled by LoadFromFiles and stay null until LoadImages
        /// runs.
        /// </summary>
        public static Bitmap splatBitmap;
        public static Bitmap crossBitmap;
        private static Bitmap[,,] armyBitmap; // Army color/size/alpha
        private static Bitmap[,,] infBitmap;  // Inf color/size/alpha
        private static Bitmap[,,] mechBitmap; // Mech color/size/alpha
        private static Bitmap[,,] armBitmap;  // Arm color/size/alpha

        /// <summary>
        /// These players are filled by LoadSounds through LoadASound. When LoadSounds returns null,
        /// each of them has had Load run successfully.
        /// </summary>
        public static SoundPlayer _shoot;  // new sound player object
        public static SoundPlayer _atkFire;  // new sound player object
        public static SoundPlayer _defFire;  // new sound player object
        public static SoundPlayer _shortScream;  // new sound player object

        /// <summary>
        /// Filled in this order by LoadFonts; when one font fails to be created, it and every font
        /// after it stay null.
        /// </summary>
        public static Font arial14, arial18, arial18b, arial24, arial48;

        /// <summary>
        /// Each font has its own try block, so the message names the exact size and style that
        /// threw. Fonts created before the failure stay assigned.
        /// </summary>
        static public string LoadFonts()
        {
            try
            { arial14 = new Font("Arial", 14.0F); }
            catch (Exception ex)
            { return "Can't create Arial 14 font, ex=" + ex; }

            try
            { arial18 = new Font("Arial", 18.0F); }
            catch (Exception ex)
            { return "Can't create Arial 18 font, ex=" + ex; }

            try
            { arial18b = new Font("Arial", 18.0F, FontStyle.Bold); }
            catch (Exception ex)
            { return "Can't create Arial 18 bold font, ex=" + ex; }

            try
            { arial24 = new Font("Arial", 24.0F); }
            catch (Exception ex)
            { return "Can't create Arial 24 font, ex=" + ex; }

            try
            { arial48 = new Font("Arial", 48.0F); }
            catch (Exception ex)
            { return "Can't create Arial 48 font, ex=" + ex; }

            return null;
        }

        /// <summary>
        /// The relative paths resolve against the process's current directory, not the executable's
        /// folder. Loading stops at the first file that fails, so later players stay null.
        /// </summary>
        static public string LoadSounds()
        {
            string ret;

            if ((ret = LoadASound("sounds/shoot.wav", ref _shoot)) != null)
                return ret;

            if ((ret = LoadASound("sounds/atkFire.wav", ref _atkFire)) != null)
                return ret;

            if ((ret = LoadASound("sounds/defFire.wav", ref _defFire)) != null)
                return ret;

            if ((ret = LoadASound("sounds/shortScream.wav", ref _shortScream)) != null)
                return ret;

            return null;
        }

        /// <summary>
        /// The two try blocks tell a constructor failure apart from a load failure in the message.
        /// If Load throws, the ref has already been given the unloaded player, so the caller's
        /// field is not null even though an error is returned.
        /// </summary>
        static public string LoadASound(string path, ref SoundPlayer effect)
        {
            try
            { effect = new SoundPlayer(path); }
            catch (Exception ex)
            { return "Failed to create SoundPlayer for " + path + ", ex=" + ex; }

            try
            { effect.Load(); }
            catch (Exception ex)
            { return "Failed to load " + path + ", ex=" + ex; }

            return null;
        }

        /// <summary>
        /// The allocation has to come first, because LoadFromFiles writes the red unit images
        /// straight into these tables.
        /// </summary>
        static public string LoadImages()
        {
            // Allocate the image holders.
            armyBitmap = new Bitmap[(int)ArmyColor.NUM_SIDES, (int)ArmySize.NUM_ARMYSIZES, (int)ArmyAlpha.NUM_ALPHAS];
            infBitmap = new Bitmap[(int)ArmyColor.NUM_SIDES, (int)ArmySize.NUM_ARMYSIZES, (int)ArmyAlpha.NUM_ALPHAS];
            mechBitmap = new Bitmap[(int)ArmyColor.NUM_SIDES, (int)ArmySize.NUM_ARMYSIZES, (int)ArmyAlpha.NUM_ALPHAS];
            armBitmap = new Bitmap[(int)ArmyColor.NUM_SIDES, (int)ArmySize.NUM_ARMYSIZES, (int)ArmyAlpha.NUM_ALPHAS];
            // The terrain table has one row for each Square.Terrain value below Count and one
            // column for each of the four light levels.
            terrainBitmap = new Bitmap[(int)Square.Terrain.Count, (int)TerrainLight.NUM_LIGHTS];

            string ret;

            // Order matters: CreateTerrainImages draws the forest, rough, capital and town
            // overlays loaded here, and CreateCSOImages copies the red entries loaded here.
            if ((ret = LoadFromFiles()) != null)
                return ret;

            if ((ret = CreateTerrainImages()) != null)
                return ret;

            // Each unit type is built separately, so a failure in one leaves that table and all
            // later ones partly empty.
            if ((ret = CreateCSOImages("army", armyBitmap)) != null)
                return ret;

            if ((ret = CreateCSOImages("inf", infBitmap)) != null)
                return ret;

            if ((ret = CreateCSOImages("mech", mechBitmap)) != null)
                return ret;

            if ((ret = CreateCSOImages("arm", armBitmap)) != null)
                return ret;

            return null;
        }

        /// <summary>
        /// Loads six single overlay images, then the five red sizes for each of the four unit
        /// types. The first failure aborts the rest.
        /// </summary>
        private static string LoadFromFiles()
        {
            string ret;

            if ((ret = Load32Bpp("Images/splat.gif", ref splatBitmap)) != null)
                return ret;

            if ((ret = Load32Bpp("Images/cross.gif", ref crossBitmap)) != null)
                return ret;

            if ((ret = Load32Bpp("Images/forest.gif", ref forestBitmap)) != null)
                return ret;

            if ((ret = Load32Bpp("Images/rough.gif", ref roughBitmap)) != null)
                return ret;

            if ((ret = Load32Bpp("Images/capital.gif", ref capitalBitmap)) != null)
                return ret;

            if ((ret = Load32Bpp("Images/town.gif", ref townBitmap)) != null)
                return ret;

            if ((ret = LoadCSOFile("army", armyBitmap)) != null)
                return ret;

            if ((ret = LoadCSOFile("inf", infBitmap)) != null)
                return ret;

            if ((ret = LoadCSOFile("mech", mechBitmap)) != null)
                return ret;

            if ((ret = LoadCSOFile("arm", armBitmap)) != null)
                return ret;

            return null;
        }

        //---------------------------
        public static string Load32Bpp(string path, ref Bitmap bmap)
        //---------------------------
        {
            // Opens the file, copies it into a new Bitmap and disposes the file-backed original,
            // because GDI+ keeps the file locked while a Bitmap created from it is alive. The copy
            // is stored through the ref before the format check, so when a message is returned the
            // caller's field can still hold a non-32bpp copy.
            Bitmap image;

            if ((image = new Bitmap(path)) == null)
                return "Unable to load " + path + "!";

            if ((bmap = new Bitmap(image)) == null)
                return "Unable to create " + path + " Bitmap!";
            image.Dispose();

            if (bmap.PixelFormat != PixelFormat.Format32bppArgb)
                return "Didn't get expected 32bpp format for " + path + "!";

            return null;
        }

        /// <summary>
        /// Draws a two-pixel horizontal bar starting at pt and spanning width pixels: green for the
        /// health share, red for the rest.
        /// </summary>
        public static void DrawHealth(Graphics g, int healthPercent, Point pt, int width)
        {
            // Integer division truncates. With width 36 and health 50, green is 18 and red is 18.
            // With health 99, 3564/100 gives green 35 and red 1. With health 150, green would be
            // 54, so it is clamped to 36 and red is 0.
            int greenWidth = width * healthPercent / 100;
            if (greenWidth > width)
                greenWidth = width;

            int redWidth = width - greenWidth;

            // Zero-length segments are skipped, so 0% draws only red and 100% draws only green.
            if (greenWidth > 0)
            {
                Pen drawHealthPenGreen = new Pen(Brushes.LightGreen, 2.0F);
                g.DrawLine(drawHealthPenGreen, pt, new Point(pt.X + greenWidth, pt.Y));
                drawHealthPenGreen.Dispose();
            }

            if (redWidth > 0)
            {
                Pen drawHealthPenRed = new Pen(Brushes.Red, 2.0F);
                // The red segment starts where green ends, so the two segments together cover
                // exactly width pixels from pt.X.
                g.DrawLine(drawHealthPenRed, new Point(pt.X + greenWidth, pt.Y), new Point(pt.X + greenWidth + redWidth, pt.Y));
                drawHealthPenRed.Dispose();
            }
        }

        //-----------------
        public static string LoadCSOFile(string imtype, Bitmap[,,] cso)
        //-----------------
        {   // (Army,Size,100%alpha)
            // For each size from TINY to HUGE, reads Images/red{imtype}{n}.gif, where n is the
            // size index plus one, and stores it at RED/size/ALPHA_100. It then immediately builds
            // that size's 75, 50 and 25 opacity versions. For example, imtype "mech" with MEDIUM
            // reads Images/redmech3.gif.
            Bitmap image;
            Bitmap bmap = null;

            // Create the red or CSO full alpha [5 sizes].
            if ((image = new Bitmap("Images/red" + imtype + "1.gif")) == null)
                return "Unable to load red" + imtype + "1.gif!";

            if ((bmap = new Bitmap(image)) == null)
                return "Unable to create red" + imtype + "1Bitmap!";
            image.Dispose();

            // Only the reference is stored. bmap is then pointed at a fresh copy for the next
            // size, so no two entries share an object.
            setCSOBitmap(ref bmap, cso, ArmyColor.RED, ArmySize.TINY, ArmyAlpha.ALPHA_100);

            // Create the alpha versions
            string ret = null;
            // createCSOAlpha reads back the entry just stored, so this call must come after
            // setCSOBitmap for the same size.
            if ((ret = createCSOAlpha(imtype, ArmyColor.RED, cso, "red", ArmySize.TINY)) != null)
                return ret;

            if ((image = new Bitmap("Images/red" + imtype + "2.gif")) == null)
                return "Unable to load red" + imtype + "2.gif!";

            if ((bmap = new Bitmap(image)) == null)
                return "Unable to create red" + imtype + "2Bitmap!";
            image.Dispose();

            setCSOBitmap(ref bmap, cso, ArmyColor.RED, ArmySize.SMALL, ArmyAlpha.ALPHA_100);

            // Create the alpha versions
            if ((ret = createCSOAlpha(imtype, ArmyColor.RED, cso, "red", ArmySize.SMALL)) != null)
                return ret;

            if ((image = new Bitmap("Images/red" + imtype + "3.gif")) == null)
                return "Unable to load red" + imtype + "3.gif!";

            if ((bmap = new Bitmap(image)) == null)
                return "Unable to create red" + imtype + "3Bitmap!";
            image.Dispose();

            setCSOBitmap(ref bmap, cso, ArmyColor.RED, ArmySize.MEDIUM, ArmyAlpha.ALPHA_100);

            // Create the alpha versions
            if ((ret = createCSOAlpha(imtype, ArmyColor.RED, cso, "red", ArmySize.MEDIUM)) != null)
                return ret;

            if ((image = new Bitmap("Images/red" + imtype + "4.gif")) == null)
                return "Unable to load red" + imtype + "4.gif!";

            if ((bmap = new Bitmap(image)) == null)
                return "Unable to create red" + imtype + "4Bitmap!";
            image.Dispose();

            setCSOBitmap(ref bmap, cso, ArmyColor.RED, ArmySize.LARGE, ArmyAlpha.ALPHA_100);

            // Create the alpha versions
            if ((ret = createCSOAlpha(imtype, ArmyColor.RED, cso, "red", ArmySize.LARGE)) != null)
                return ret;

            if ((image = new Bitmap("Images/red" + imtype + "5.gif")) == null)
                return "Unable to load red" + imtype + "5.gif!";

            if ((bmap = new Bitmap(image)) == null)
                return "Unable to create red" + imtype + "5Bitmap!";
            image.Dispose();

            setCSOBitmap(ref bmap, cso, ArmyColor.RED, ArmySize.HUGE, ArmyAlpha.ALPHA_100);

            // Create the alpha versions
            if ((ret = createCSOAlpha(imtype, ArmyColor.RED, cso, "red", ArmySize.HUGE)) != null)
                return ret;

            return null;
        }

        //-------------------------
        private static string CreateTerrainImages()
        {
            // Builds the full-light composite for each terrain value, then three more light levels
            // from it.
            for (int ter = 0; ter < (int)Square.Terrain.Count; ++ter)
            {
                Square.Terrain tType = (Square.Terrain)ter;
                terrainBitmap[ter, (int)TerrainLight.LIGHT_100] = CreateTerImage(tType);

                if (terrainBitmap[ter, (int)TerrainLight.LIGHT_100] == null)
                    return "CerTerrainImages: failed to create bitmap for " + tType.ToString() + "!";

                // Each level starts from its own copy of the full-light bitmap, so the
                // darkenBitmap calls never stack. LIGHT_50 gets 50 applied to the original, not to
                // the LIGHT_75 result.
                terrainBitmap[ter, (int)TerrainLight.LIGHT_75] = new Bitmap(terrainBitmap[ter, (int)TerrainLight.LIGHT_100]);
                ImageUtil.darkenBitmap(terrainBitmap[ter, (int)TerrainLight.LIGHT_75], 75);

                terrainBitmap[ter, (int)TerrainLight.LIGHT_50] = new Bitmap(terrainBitmap[ter, (int)TerrainLight.LIGHT_100]);
                ImageUtil.darkenBitmap(terrainBitmap[ter, (int)TerrainLight.LIGHT_50], 50);

                terrainBitmap[ter, (int)TerrainLight.DARK_50] = new Bitmap(terrainBitmap[ter, (int)TerrainLight.LIGHT_100]);
                // The DARK_50 slot is built by passing 25 to darkenBitmap.
                ImageUtil.darkenBitmap(terrainBitmap[ter, (int)TerrainLight.DARK_50], 25);
            }

            return null;
        }

        //------------------
        private static Bitmap CreateTerImage(Square.Terrain ter)
        {
            // Load an image for the terrain and create a composite bitmap
            Brush backBrush = Brushes.Blue;

            // Water gets a blue background, and every other terrain gets OliveDrab.
            if (ter != Square.Terrain.Water)
                backBrush = Brushes.OliveDrab;

            // Every terrain image is a 32bpp ARGB canvas of the same square size, whatever size
            // its overlay image has.
            Bitmap newBmap = new Bitmap(Square.SQUARE_WIDTH, Square.SQUARE_HEIGHT, PixelFormat.Format32bppArgb);
            if (newBmap == null)
                return null;

            Graphics gr = Graphics.FromImage(newBmap);
            gr.FillRectangle(backBrush, 0, 0, Square.SQUARE_WIDTH, Square.SQUARE_HEIGHT);

            Bitmap terImage;
            switch (ter)
            {
                case Square.Terrain.Capital:
                    terImage = capitalBitmap;
                    break;
                case Square.Terrain.Town:
                    terImage = townBitmap;
                    break;
                case Square.Terrain.Forest:
                    terImage = forestBitmap;
                    break;
                case Square.Terrain.Rough:
                    terImage = roughBitmap;
                    break;
                // Terrain values without an overlay, such as Water, come out as the plain
                // background fill.
                default:
                    terImage = null;
                    break;
            }

            if (terImage != null)
            {
                // Centers the overlay, rounding down. For example, a 30-pixel-wide image on a
                // 40-pixel square is drawn at x = 5. An overlay larger than the square gets a
                // negative offset, and its edges are clipped.
                int blankX = (Square.SQUARE_WIDTH - terImage.Width) / 2;
                int blankY = (Square.SQUARE_HEIGHT - terImage.Height) / 2;
                gr.DrawImage(terImage, blankX, blankY);
            }

            // The Graphics is released here, but the bitmap is returned to be kept in
            // terrainBitmap.
            gr.Dispose();
            return newBmap;
        }

        //--------------------
        private static string CreateCSOImages(string imtype, Bitmap[,,] cso)
        //--------------------
        {   // (Color,Size,Alpha)
            // Builds the white, yellow, cyan and gray sets from the red entries that LoadCSOFile
            // already stored, and leaves red untouched. Together the two methods fill all 5 colors
            // × 5 sizes × 4 alphas = 100 entries of a table.
            string ret;

            // Create the CSO colors with 100% alphas
            if ((ret = createCSOColor(imtype, cso, ArmyColor.WHITE, "white", Color.White)) != null)
                return ret;

            if ((ret = createCSOColor(imtype, cso, ArmyColor.YELLOW, "yellow", Color.Yellow)) != null)
                return ret;

            if ((ret = createCSOColor(imtype, cso, ArmyColor.CYAN, "cyan", Color.Cyan)) != null)
                return ret;

            if ((ret = createCSOColor(imtype, cso, ArmyColor.GRAY, "gray", Color.Gray)) != null)
                return ret;

            return null;
        }

        //----------------
        private static string createCSOAlpha(string imtype, ArmyColor ac, Bitmap[,,] cso, string name, ArmySize asz)
        //----------------
        {
            // The ALPHA_100 entry for (ac, asz) must already be stored. Three separate copies are
            // made and passed to setOpacity with 75, 50 and 25. Copying matters because
            // getCSOBitmap hands back the stored object itself, so calling setOpacity on image
            // would change the 100% entry.
            Bitmap bmap = null;
            Bitmap image = null;

            getCSOBitmap(ref image, cso, ac, asz, ArmyAlpha.ALPHA_100);

            if ((bmap = new Bitmap(image)) == null)
                return "Unable to create " + name + " " + imtype + asz + "Bitmap75!";
            // setOpacity runs before the copy is stored, so readers only ever see the finished
            // bitmap.
            ImageUtil.setOpacity(bmap, 75);
            setCSOBitmap(ref bmap, cso, ac, asz, ArmyAlpha.ALPHA_75);

            if ((bmap = new Bitmap(image)) == null)
                return "Unable to create " + name + " " + imtype + asz + "Bitmap50!";
            ImageUtil.setOpacity(bmap, 50);
            setCSOBitmap(ref bmap, cso, ac, asz, ArmyAlpha.ALPHA_50);

            if ((bmap = new Bitmap(image)) == null)
                return "Unable to create " + name + " " + imtype + asz + "Bitmap25!";
            ImageUtil.setOpacity(bmap, 25);
            setCSOBitmap(ref bmap, cso, ac, asz, ArmyAlpha.ALPHA_25);

            return null;
        }

        //====================
        private static string createCSOColor(string imtype, Bitmap[,,] cso, ArmyColor ac, string name, Color color)
        //====================
        {
            // For each size, copies RED/size/ALPHA_100, passes pure red (255,0,0) and the target
            // color to ImageUtil.ColorTo, and stores the result at ac/size/ALPHA_100. The lower
            // opacities are then built from that new entry, so a color's faded versions come from
            // its own full-opacity image, not from red's.
            string ret;

            // Create the CSO colors with 100% alphas
            Bitmap image = null;
            Bitmap bmap = null;
            // Copying before ColorTo keeps the red source unchanged, because it is the base for
            // every later color.
            getCSOBitmap(ref image, cso, ArmyColor.RED, ArmySize.TINY, ArmyAlpha.ALPHA_100);
            if ((bmap = new Bitmap(image)) == null)
                return "Unable to create " + name + " " + imtype + "1Bitmap100!";
            ImageUtil.ColorTo(bmap, Color.FromArgb(255, 0, 0), color);
            setCSOBitmap(ref bmap, cso, ac, ArmySize.TINY, ArmyAlpha.ALPHA_100);

            if ((ret = createCSOAlpha(imtype, ac, cso, name, ArmySize.TINY)) != null)
                return ret;

            getCSOBitmap(ref image, cso, ArmyColor.RED, ArmySize.SMALL, ArmyAlpha.ALPHA_100);
            if ((bmap = new Bitmap(image)) == null)
                return "Unable to create " + name + " " + imtype + "2Bitmap100!";
            ImageUtil.ColorTo(bmap, Color.FromArgb(255, 0, 0), color);
            setCSOBitmap(ref bmap, cso, ac, ArmySize.SMALL, ArmyAlpha.ALPHA_100);

            if ((ret = createCSOAlpha(imtype, ac, cso, name, ArmySize.SMALL)) != null)
                return ret;

            getCSOBitmap(ref image, cso, ArmyColor.RED, ArmySize.MEDIUM, ArmyAlpha.ALPHA_100);
            if ((bmap = new Bitmap(image)) == null)
                return "Unable to create " + name + " " + imtype + "3Bitmap!";
            ImageUtil.ColorTo(bmap, Color.FromArgb(255, 0, 0), color);
            setCSOBitmap(ref bmap, cso, ac, ArmySize.MEDIUM, ArmyAlpha.ALPHA_100);

            if ((ret = createCSOAlpha(imtype, ac, cso, name, ArmySize.MEDIUM)) != null)
                return ret;

            getCSOBitmap(ref image, cso, ArmyColor.RED, ArmySize.LARGE, ArmyAlpha.ALPHA_100);
            if ((bmap = new Bitmap(image)) == null)
                return "Unable to create " + name + " " + imtype + "4Bitmap100!";
            ImageUtil.ColorTo(bmap, Color.FromArgb(255, 0, 0), color);
            setCSOBitmap(ref bmap, cso, ac, ArmySize.LARGE, ArmyAlpha.ALPHA_100);

            if ((ret = createCSOAlpha(imtype, ac, cso, name, ArmySize.LARGE)) != null)
                return ret;

            getCSOBitmap(ref image, cso, ArmyColor.RED, ArmySize.HUGE, ArmyAlpha.ALPHA_100);
            if ((bmap = new Bitmap(image)) == null)
                return "Unable to create " + name + " " + imtype + "5Bitmap!";
            ImageUtil.ColorTo(bmap, Color.FromArgb(255, 0, 0), color);
            setCSOBitmap(ref bmap, cso, ac, ArmySize.HUGE, ArmyAlpha.ALPHA_100);

            if ((ret = createCSOAlpha(imtype, ac, cso, name, ArmySize.HUGE)) != null)
                return ret;

            return null;
        }

        /// <summary>
        /// These per-table setters only forward to setCSOBitmap with a fixed table.
        /// </summary>
        public static void setArmyBitmap(ref Bitmap b, ArmyColor ac, ArmySize asz, ArmyAlpha alp)
        {
            setCSOBitmap(ref b, armyBitmap, ac, asz, alp);
        }

        /// <summary>
        /// Selects the table by division type. Any unlisted type is logged and written into the
        /// infantry table.
        /// </summary>
        public static void setDivBitmap(ref Bitmap b, Div.Type typ, ArmyColor ac, ArmySize asz, ArmyAlpha alp)
        {
            switch (typ)
            {
                case Div.Type.INF:
                    setCSOBitmap(ref b, infBitmap, ac, asz, alp);
                    break;

                case Div.Type.MECH:
                    setCSOBitmap(ref b, mechBitmap, ac, asz, alp);
                    break;

                case Div.Type.ARM:
                    setCSOBitmap(ref b, armBitmap, ac, asz, alp);
                    break;

                default:
                    MyLog.WriteLine("setDivBitmap: Unrecognized type, returning infantry!");
                    setCSOBitmap(ref b, infBitmap, ac, asz, alp);
                    break;
            }
        }

        public static void setInfBitmap(ref Bitmap b, ArmyColor ac, ArmySize asz, ArmyAlpha alp)
        {
            setCSOBitmap(ref b, infBitmap, ac, asz, alp);
        }

        public static void setMechBitmap(ref Bitmap b, ArmyColor ac, ArmySize asz, ArmyAlpha alp)
        {
            setCSOBitmap(ref b, mechBitmap, ac, asz, alp);
        }

        public static void setArmBitmap(ref Bitmap b, ArmyColor ac, ArmySize asz, ArmyAlpha alp)
        {
            setCSOBitmap(ref b, armBitmap, ac, asz, alp);
        }

        //-----------------------
        public static void setCSOBitmap(ref Bitmap b, Bitmap[,,] cso, ArmyColor ac, ArmySize asz, ArmyAlpha alp)
        //-----------------------
        {
            // Stores the reference itself, not a copy. The ref parameter is only read, so the
            // caller's variable is unchanged.
            cso[(int)ac, (int)asz, (int)alp] = b;
        }

        public static void setTerrainBitmap(Bitmap b, Square.Terrain tr, TerrainLight tl)
        {
            // Replaces a terrain entry without the range check that getTerrainBitmap does, so an
            // out-of-range value throws here.
            terrainBitmap[(int)tr, (int)tl] = b;
        }

        /// <summary>
        /// These getters only forward to getCSOBitmap with a fixed table.
        /// </summary>
        public static void getArmyBitmap(ref Bitmap b, ArmyColor ac, ArmySize asz, ArmyAlpha alp)
        {
            getCSOBitmap(ref b, armyBitmap, ac, asz, alp);
        }

        /// <summary>
        /// Uses the same fallback as setDivBitmap: an unlisted type is logged and read from the
        /// infantry table.
        /// </summary>
        public static void getDivBitmap(ref Bitmap b, Div.Type typ, ArmyColor ac, ArmySize asz, ArmyAlpha alp)
        {
            switch (typ)
            {
                case Div.Type.INF:
                    getCSOBitmap(ref b, infBitmap, ac, asz, alp);
                    break;

                case Div.Type.MECH:
                    getCSOBitmap(ref b, mechBitmap, ac, asz, alp);
                    break;

                case Div.Type.ARM:
                    getCSOBitmap(ref b, armBitmap, ac, asz, alp);
                    break;

                default:
                    MyLog.WriteLine("getDivBitmap: Unrecognized type, returning infantry!");
                    getCSOBitmap(ref b, infBitmap, ac, asz, alp);
                    break;
            }
        }

        public static void getInfBitmap(ref Bitmap b, ArmyColor ac, ArmySize asz, ArmyAlpha alp)
        {
            getCSOBitmap(ref b, infBitmap, ac, asz, alp);
        }

        public static void getMechBitmap(ref Bitmap b, ArmyColor ac, ArmySize asz, ArmyAlpha alp)
        {
            getCSOBitmap(ref b, mechBitmap, ac, asz, alp);
        }

        public static void getArmBitmap(ref Bitmap b, ArmyColor ac, ArmySize asz, ArmyAlpha alp)
        {
            getCSOBitmap(ref b, armBitmap, ac, asz, alp);
        }

        //---------------------
        public static void getCSOBitmap(ref Bitmap b, Bitmap[,,] cso, ArmyColor ac, ArmySize asz, ArmyAlpha alp)
        //---------------------
        {
            // Returns the shared stored object, or null if that entry was never filled. Any change
            // a caller makes to it shows up in every later lookup of the same entry.
            b = cso[(int)ac, (int)asz, (int)alp];
        }

        //------------------------
        public static Bitmap getTerrainBitmap(Square.Terrain tType, TerrainLight light)
        //------------------------
        {
            // Values at or above the counts are logged and give null instead of an index
            // exception. The caller must handle a null result.
            if ((int)tType >= (int)Square.Terrain.Count || (int)light >= (int)TerrainLight.NUM_LIGHTS)
            {
                MyLog.WriteLine("getTerrainBitmap: unknown terrain " + tType + "," + light + "!");
                return null;
            }

            return terrainBitmap[(int)tType, (int)light];
        }

        //-------------------
        public static Brush ArmyColorToBrush(ArmyColor ac)
        {
            Brush b;

            // Maps each real army color to the matching shared system brush from Brushes.
            // NUM_SIDES, INVALID or any other value gets Black.
            switch (ac)
            {
                case ArmyColor.GRAY: b = Brushes.Gray; break;
                case ArmyColor.RED: b = Brushes.Red; break;
                case ArmyColor.WHITE: b = Brushes.White; break;
                case ArmyColor.YELLOW: b = Brushes.Yellow; break;
                case ArmyColor.CYAN: b = Brushes.Cyan; break;
                default: b = Brushes.Black; break;
            }

            return b;
        }

    }
}
