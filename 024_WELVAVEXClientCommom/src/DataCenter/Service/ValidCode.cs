using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace WELVAVEX.Client.DataCenter.Service
{
    /// <summary>
    /// The login window's local check code: a random code of the given length, drawn as a PNG
    /// image that the window shows and the user types back before signing in (the window compares
    /// the typed text with the code, whatever the case).
    /// </summary>
    public partial class ValidCode
    {
        /// <summary>The characters a code is made of.</summary>
        public enum CodeType
        {
            /// <summary>Capital letters A-Z and digits 0-9.</summary>
            AZ_Medium_Number,
        }

        private static readonly Random random = new Random();

        private readonly int length;
        private readonly string chars;

        public ValidCode(int length, CodeType type)
        {
            this.length = length;
            // AZ_Medium_Number, the one type there is.
            chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        }

        /// <summary>
        /// Makes a new code (code) and returns its image, a PNG in a stream positioned at its start.
        /// </summary>
        public MemoryStream CreateCheckCodeImage(out string code)
        {
            char[] picked = new char[length];
            lock (random)
            {
                for (int i = 0; i < length; i++)
                {
                    picked[i] = chars[random.Next(chars.Length)];
                }
                code = new string(picked);

                using (Bitmap image = new Bitmap(length * 18 + 10, 30))
                using (Graphics g = Graphics.FromImage(image))
                using (Font font = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Bold, GraphicsUnit.Pixel))
                {
                    g.Clear(Color.White);
                    // A few lines across the code, so that it is read by eye.
                    for (int i = 0; i < 4; i++)
                    {
                        using (Pen pen = new Pen(Color.FromArgb(random.Next(120, 220), random.Next(120, 220), random.Next(120, 220))))
                        {
                            g.DrawLine(pen, random.Next(image.Width), random.Next(image.Height), random.Next(image.Width), random.Next(image.Height));
                        }
                    }
                    for (int i = 0; i < length; i++)
                    {
                        using (Brush brush = new SolidBrush(Color.FromArgb(random.Next(0, 110), random.Next(0, 110), random.Next(0, 110))))
                        {
                            g.DrawString(picked[i].ToString(), font, brush, 5 + i * 18, random.Next(2, 10));
                        }
                    }
                    MemoryStream stream = new MemoryStream();
                    image.Save(stream, ImageFormat.Png);
                    stream.Position = 0;
                    return stream;
                }
            }
        }
    }
}
