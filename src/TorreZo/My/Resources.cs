namespace TorreZo.My.Resources
{
    /// <summary>
    /// The library's embedded resources. The vendor plug-ins and the cursors can't be had here:
    /// each is a blank placeholder (an empty plug-in image, a blank cursor).
    /// </summary>
    internal static class Resources
    {
        /// <summary>Embedded copy of the PDF plug-in: empty, so writing it out gives no loadable library.</summary>
        internal static byte[] TorreZo_NET_pdf_gdpdfplug => new byte[0];

        /// <summary>Embedded copy of the TWAIN plug-in: empty, so writing it out gives no loadable library.</summary>
        internal static byte[] TorreZo_NET_twain_gdtwain => new byte[0];

        /// <summary>The open-hand cursor (blank placeholder).</summary>
        internal static byte[] hand15_19 => BlankCursor();

        /// <summary>The grabbing-hand cursor (blank placeholder).</summary>
        internal static byte[] Grabbed15_19 => BlankCursor();

        // A 32x32 monochrome .cur file whose AND mask is all ones and XOR mask all zeros: fully transparent.
        private static byte[] BlankCursor()
        {
            var data = new byte[22 + 40 + 8 + 128 + 128];
            var w = new System.IO.BinaryWriter(new System.IO.MemoryStream(data));
            w.Write((short)0); w.Write((short)2); w.Write((short)1);
            w.Write((byte)32); w.Write((byte)32); w.Write((byte)2); w.Write((byte)0);
            w.Write((short)15); w.Write((short)19); w.Write(data.Length - 22); w.Write(22);
            w.Write(40); w.Write(32); w.Write(64); w.Write((short)1); w.Write((short)1);
            for (int i = 0; i < 6; i++) w.Write(0);
            w.Write(0); w.Write(0xFFFFFF);
            w.Seek(128, System.IO.SeekOrigin.Current);
            for (int i = 0; i < 128; i++) w.Write((byte)0xFF);
            return data;
        }
    }
}
