using System.Text;
using App.Rendering;

namespace TorreZo
{
    internal partial class OcrEngine
    {
        /// <summary>
        /// Writes the recognised characters on the PDF's current page as its text layer, one word
        /// at a time over the word's box (the page spans the last recognised image), in the font
        /// fontId and the text mode already set; returns the text, lines ending in CR LF.
        /// </summary>
        public string WriteTextLayer(ref TesseractPlugin.TESSERACTOCRPLUG_CHAR[] chars, int count, ref PdfDocument pdf, int fontId)
        {
            var text = new StringBuilder();
            var word = new StringBuilder();
            float scale = imageWidth > 0 ? pdf.PageWidth / imageWidth : 1f;
            int line = 1, left = 0, top = 0, bottom = 0;
            for (int i = 0; i <= count; i++)
            {
                bool last = i == count;
                if (word.Length > 0 && (last || chars[i].Line != line || chars[i].blanks > 0))
                {
                    pdf.DrawText(left * scale, bottom * scale, word.ToString(), fontId, (bottom - top) * scale, TextAlign.TextAlignLeft, 0f);
                    word.Clear();
                }
                if (last)
                {
                    break;
                }
                if (chars[i].Line > line)
                {
                    text.Append("\r\n");
                }
                line = chars[i].Line;
                text.Append(' ', chars[i].blanks).Append(char.ConvertFromUtf32(chars[i].char_code));
                if (word.Length == 0)
                {
                    left = chars[i].LeftPos;
                    top = chars[i].Top;
                    bottom = chars[i].Bottom;
                }
                top = System.Math.Min(top, chars[i].Top);
                bottom = System.Math.Max(bottom, chars[i].Bottom);
                word.Append(char.ConvertFromUtf32(chars[i].char_code));
            }
            return text.ToString();
        }
    }
}
