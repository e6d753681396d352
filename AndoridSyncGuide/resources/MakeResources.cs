// Build tool, not part of the assembly: AndoridSyncGuide.csproj compiles it with mcs and runs it
// under Mono before the build. It writes the two .resources the code reads, with blank
// placeholder images in place of the missing skin:
//   AndoridSyncGuide.Properties.Resources.resources  the images Properties/Resources.Designer.cs
//                                                    hands to the forms;
//   AndoridSyncGuide.AndroidExportForm.resources     imageList1.ImageStream (one image).
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.Serialization;
using System.Windows.Forms;

class MakeResources
{
    // One colour inside a grey one-pixel border.
    static Bitmap Image(int width, int height, Color body)
    {
        Bitmap bmp = new Bitmap(width, height);
        using (Graphics g = Graphics.FromImage(bmp))
        {
            g.Clear(body);
            g.DrawRectangle(Pens.Gray, 0, 0, width - 1, height - 1);
        }
        return bmp;
    }

    static void Set(object obj, string field, object value)
    {
        obj.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(obj, value);
    }

    static void Main(string[] args)
    {
        using (ResourceWriter writer = new ResourceWriter(Path.Combine(args[0], "AndoridSyncGuide.Properties.Resources.resources")))
        {
            foreach (string skin in new string[] { "android", "ip", "wm" })
            {
                // At the wizard's size (800x600), so ndGuiForm draws its nine-slice parts unscaled:
                // libgdiplus misdraws a part stretched along one axis only. BitmapRegion cuts away
                // every pixel of the colour at (0,0): only that corner here.
                Bitmap background = Image(800, 600, Color.White);
                background.SetPixel(0, 0, Color.Magenta);
                writer.AddResource(skin + "_background_white", background);
                // Android buttons carry black text, iPhone and WM ones white text.
                Color btn = skin == "android" ? Color.Gainsboro : Color.SteelBlue;
                writer.AddResource(skin + "_btn", Image(20, 20, btn));
                writer.AddResource(skin + "_btn_h", Image(20, 20, ControlPaint.Light(btn)));
                writer.AddResource(skin + "_btn_d", Image(20, 20, ControlPaint.Dark(btn)));
            }
            writer.AddResource("android_connected", Image(60, 100, Color.YellowGreen));
            writer.AddResource("android_disconnected", Image(60, 100, Color.Silver));
            writer.AddResource("BottomPanel_Background", Image(20, 40, Color.WhiteSmoke));
            writer.AddResource("SelectAll", Image(16, 16, Color.ForestGreen));
            writer.AddResource("SelectInv", Image(16, 16, Color.SteelBlue));
            writer.AddResource("SelectNone", Image(16, 16, Color.White));
        }
        // Mono serializes an ImageListStreamer only with its image size set, so it is filled in
        // field by field. (Its writer marks every pixel transparent: the icon comes back blank.)
        ImageListStreamer stream = (ImageListStreamer)FormatterServices.GetUninitializedObject(typeof(ImageListStreamer));
        Set(stream, "images", new Image[] { new Bitmap(16, 16) });
        Set(stream, "image_size", new Size(16, 16));
        Set(stream, "back_color", Color.Transparent);
        using (ResourceWriter writer = new ResourceWriter(Path.Combine(args[0], "AndoridSyncGuide.AndroidExportForm.resources")))
        {
            writer.AddResource("imageList1.ImageStream", stream);
        }
    }
}
