namespace App.Rendering
{
    /// <summary>One metadata item of an image: its tag id, GDI+ property type and raw value.</summary>
    internal sealed class ExifTag
    {
        public int Id;
        public short Type;
        public int Length;
        public byte[] Value;
    }
}
