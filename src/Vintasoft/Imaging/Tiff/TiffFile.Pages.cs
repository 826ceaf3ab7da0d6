using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using Action = Vintasoft.Imaging.ImageProcessing.Action;

namespace Vintasoft.Imaging.Tiff
{
    // TiffFile writes the TIFF structure itself: each new page is encoded on its own (SaveToFile),
    // its offsets are relocated to the end of the file, and the chain of IFDs is relinked.
    public sealed partial class TiffFile
    {
        /// <summary>
        /// Opens the file or stream: writes the header of an empty file, or reads the header and
        /// the chain of pages.
        /// </summary>
        private void initTiffFile()
        {
            if( source == SourceKind.File )
            {
                // Read access needs an existing file, while any other access creates the file when
                // it is missing. FileShare.Read lets others read the file meanwhile.
                FileMode mode = fileAccess == FileAccess.Read ? FileMode.Open : FileMode.OpenOrCreate;
                stream = new FileStream( filename, mode, fileAccess, FileShare.Read );
            }
            else if( stream == null )
                TiffFileException.ThrowError( TiffFileException.ErrorCode.StreamIsNull );

            reader = new BinaryReader( stream );
            if( stream.CanWrite )
                writer = new BinaryWriter( stream );
            rangeList = new RangeList();

            // An empty writable stream gets a little-endian header: byte-order mark 0x4949, magic
            // 42 and a first-IFD offset of 0, meaning no pages. It returns before the range list
            // gets an entry.
            if( stream.Length == 0 && writer != null )
            {
                isLittleEndianOrder = true;
                stream.Position = 0;
                writer.Write( (ushort)0x4949 );
                writer.Write( (ushort)42 );
                writer.Write( (uint)0 );
                return;
            }
            // Fewer than 8 bytes cannot hold the byte-order mark, the magic number and the
            // first-IFD offset.
            if( stream.Length < 8 )
            {
                freeTiffFile();
                TiffFileException.ThrowError( TiffFileException.ErrorCode.UnsupportedFormat );
            }
            openFileByteOrder();
            // The magic number follows the two byte-order bytes.
            stream.Position = 2;
            if( read_uint16() != 42 )
            {
                freeTiffFile();
                TiffFileException.ThrowError( TiffFileException.ErrorCode.UnsupportedFormat );
            }

            uint offset = read_uint32();
            List<uint> visited = new List<uint>();
            // Offsets already visited end the walk, so a chain that points back to an earlier IFD
            // cannot loop forever. Offset 0 ends the chain.
            while( offset != 0 && !visited.Contains( offset ) )
            {
                visited.Add( offset );
                TiffPage page = new TiffPage( this, pages.Count, offset );
                try
                {
                    page.Load( false );
                }
                catch( TiffFileException )
                {
                    // The stream is released before the error reaches the caller.
                    freeTiffFile();
                    throw;
                }
                pages.AddInternal( page );
                offset = page.nextIfdOffset;
            }
            // The whole existing content is recorded as one range. AppendEncodedPage adds a range
            // for each block it writes after it.
            rangeList.Add( new ByteRange( 0, (uint)stream.Length, 0 ) );
        } /* initTiffFile */

        /// <summary>
        /// Adds an image as the last page.
        /// </summary>
        internal void WriteSaveImage( Image image )
        {
            InsertPage( pages.Count, image, null );
        } /* WriteSaveImage */

        /// <summary>
        /// Inserts an image as the page of the given index.
        /// </summary>
        internal void Insert( int index, Image image )
        {
            if( index < 0 || index > pages.Count )
                throw new ArgumentOutOfRangeException( "index" );
            InsertPage( index, image, null );
        } /* Insert */

        /// <summary>
        /// Encodes an image, appends it with its tags (and an XMP packet, if given) to the end of
        /// the file and links it into the chain of pages at the given index.
        /// </summary>
        internal void InsertPage( int index, Image image, byte[] xmpPacket )
        {
            // Writing needs a writer, which exists only for a writable stream.
            if( writer == null )
                TiffFileException.ThrowError( TiffFileException.ErrorCode.WriteFailed );
            NotifyProgress( Action.Encoding, 0, false );

            MemoryStream encoded = new MemoryStream();
            // The image is encoded as a separate single-page TIFF in memory and then copied in.
            SaveToFile( image, encoded, false );
            uint ifd = AppendEncodedPage( encoded, xmpPacket, image );

            TiffPage page = new TiffPage( this, index, ifd );
            page.Load( true );
            // The new page is first pointed at the page now at index, or at 0 when it becomes the
            // last page. Only then is the previous page, or the header for index 0, pointed at it.
            uint next = index < pages.Count ? pages[index].IfdOffset : 0;
            page.SetNextIfdOffset( next );
            if( index > 0 )
                pages[index - 1].SetNextIfdOffset( ifd );
            else
                WriteFirstIfdOffset( ifd );
            pages.InsertInternal( index, page );
            // Every page after index moves up by one, so all indices are set again.
            RenumberPages();
            // Flushed so the relinked chain is in the file when the call returns.
            stream.Flush();

            NotifyProgress( Action.Encoding, 100, false );
        } /* InsertPage */

        /// <summary>
        /// Removes the page of the given index from the chain of pages.
        /// </summary>
        internal void RemoveAt( int index )
        {
            if( index < 0 || index >= pages.Count )
                throw new ArgumentOutOfRangeException( "index" );
            if( writer == null )
                TiffFileException.ThrowError( TiffFileException.ErrorCode.WriteFailed );

            // Only the links change. The removed page's IFD and data stay in the file without a
            // reference to them.
            TiffPage page = pages[index];
            if( index > 0 )
                pages[index - 1].SetNextIfdOffset( page.nextIfdOffset );
            else
                WriteFirstIfdOffset( page.nextIfdOffset );
            pages.RemoveInternal( index );
            // Index -1 marks the page as no longer in the file's list.
            page.SetIndex( -1 );
            RenumberPages();
            stream.Flush();
        } /* RemoveAt */

        private void RenumberPages()
        {
            // Keeps each page's index equal to its position in the list.
            for( int i = 0; i < pages.Count; i++ )
                pages[i].SetIndex( i );
        }

        /// <summary>
        /// Decodes the image of the page of the given index.
        /// </summary>
        internal Image GetImage( int index )
        {
            if( index < 0 || index >= pages.Count )
                TiffFileException.ThrowError( TiffFileException.ErrorCode.PageNotAvailable );
            NotifyProgress( Action.Decoding, 0, false );

            TiffPage page = pages[index];
            MemoryStream data;
            // A JPEG page with a single strip is handed to the decoder as that strip's bytes
            // alone.
            if( page.compressionType == TiffCompression.JPEG && page.dataOffsetTag != null && page.dataOffsetTag.Len == 1 )
            {
                // A JPEG page written by JpegEncoder2 holds one complete JPEG stream in its strip.
                stream.Position = page.dataOffsetTag.ValueOffset;
                data = new MemoryStream( reader.ReadBytes( (int)page.dataLengthTag.ValueOffset ) );
            }
            else
            {
                // A copy of the file whose first and only page is this one.
                byte[] bytes = new byte[stream.Length];
                stream.Position = 0;
                stream.Read( bytes, 0, bytes.Length );
                write_uint32( bytes, 4, page.IfdOffset );
                // The next-IFD pointer follows the 2-byte entry count and the 12-byte entries, so
                // an IFD at 1000 with 15 tags has it at 1182. Pointing the header at this IFD and
                // zeroing that pointer make the copy a one-page file.
                write_uint32( bytes, (int)page.IfdOffset + 2 + page.Tags.Count * 12, 0 );
                data = new MemoryStream( bytes );
            }

            Bitmap result;
            try
            {
                // The decoded image is copied into a Bitmap so it no longer depends on data, which
                // GDI+ needs kept open for an image read from a stream.
                using( Image decoded = Image.FromStream( data ) )
                    result = new Bitmap( decoded );
            }
            catch( ArgumentException )
            {
                TiffFileException.ThrowError( TiffFileException.ErrorCode.DecodingFailed );
                return null;
            }
            // Resolution is taken from the page's tags rather than from the decoder.
            result.SetResolution( page.HorizontalResolution, page.VerticalResolution );
            data.Dispose();

            NotifyProgress( Action.Decoding, 100, false );
            return result;
        } /* GetImage */

        /// <summary>
        /// Appends an encoded single-page TIFF to the end of the file: its values and data are
        /// moved as they are, their offsets relocated and their byte order changed to the file's,
        /// and a new IFD is written after them, with the XMP packet and the image's resolution
        /// where the encoder left them out. Returns the offset of the new IFD.
        /// </summary>
        private uint AppendEncodedPage( MemoryStream encoded, byte[] xmpPacket, Image image )
        {
            encoded.Position = 0;
            // The encoder's byte order may differ from the file's. A first byte of 0x49 means
            // little-endian.
            bool isLittleOrig = encoded.ReadByte() == 0x49;
            encoded.Position = 4;
            uint sourceIfd = ReadUInt32( encoded, isLittleOrig );
            encoded.Position = sourceIfd;
            int count = ReadUInt16( encoded, isLittleOrig );

            // The data is placed at the next word boundary of the file.
            uint shift = (uint)( ( stream.Length + 1 ) & ~1L );

            // Offsets inside the encoded data are relative to its start, and adding shift makes
            // them file offsets. A 1001-byte file gives a shift of 1002, while a 1000-byte file
            // keeps 1000.
            List<ushort> ids = new List<ushort>();
            List<byte[]> entries = new List<byte[]>();
            for( int i = 0; i < count; i++ )
            {
                long entryPos = sourceIfd + 2 + i * 12;
                encoded.Position = entryPos;
                ushort id = ReadUInt16( encoded, isLittleOrig );
                ushort type = ReadUInt16( encoded, isLittleOrig );
                uint len = ReadUInt32( encoded, isLittleOrig );
                uint valueOffset = ReadUInt32( encoded, isLittleOrig );

                // Values of more than four bytes lie outside the entry, in the encoded data. They
                // are swapped there in place to the file's byte order, and strip offsets are then
                // shifted.
                if( (long)len * TiffTag.SizeOfType( type ) > 4 )
                {
                    if( isLittleOrig != isLittleEndianOrder )
                        SwapValues( encoded, valueOffset, type, len );
                    if( TiffTag.IsStripOffsets( id, len ) )
                    {
                        for( uint k = 0; k < len; k++ )
                        {
                            encoded.Position = valueOffset + k * 4;
                            // Read in the file's byte order, because the values were already
                            // swapped above.
                            uint off = ReadUInt32( encoded, isLittleEndianOrder );
                            encoded.Position = valueOffset + k * 4;
                            Write( encoded, off + shift );
                        }
                    }
                }
                encoded.Position = entryPos + 8;
                TiffTag.RelocateValue( encoded, isLittleOrig, isLittleEndianOrder, id, type, len, shift );

                MemoryStream entry = new MemoryStream( 12 );
                Write( entry, id );
                Write( entry, type );
                Write( entry, len );
                // The four value bytes are taken from the encoded buffer at the position given to
                // RelocateValue, so whatever it wrote there is kept.
                entry.Write( encoded.GetBuffer(), (int)entryPos + 8, 4 );
                ids.Add( id );
                entries.Add( entry.ToArray() );
            }

            // Tags the encoder already wrote are kept, because AddEntry skips ids that are already
            // present.
            if( xmpPacket != null )
                AddEntry( ids, entries, encoded, shift, TiffTagId.XMLPacket, TiffTagDataType.Byte, (uint)xmpPacket.Length, xmpPacket );
            MemoryStream value = new MemoryStream();
            // A resolution of 0 or less is written as 96. The value is stored as a rational over
            // 1, so 300.4 becomes 300/1.
            Write( value, (uint)Math.Round( image.HorizontalResolution <= 0 ? 96 : image.HorizontalResolution ) );
            Write( value, (uint)1 );
            AddEntry( ids, entries, encoded, shift, TiffTagId.XResolution, TiffTagDataType.Rational, 1, value.ToArray() );
            value.SetLength( 0 );
            Write( value, (uint)Math.Round( image.VerticalResolution <= 0 ? 96 : image.VerticalResolution ) );
            Write( value, (uint)1 );
            AddEntry( ids, entries, encoded, shift, TiffTagId.YResolution, TiffTagDataType.Rational, 1, value.ToArray() );
            value.SetLength( 0 );
            // Resolution unit 2 is inches, which matches the rationals above.
            Write( value, (ushort)2 );
            AddEntry( ids, entries, encoded, shift, TiffTagId.ResolutionUnit, TiffTagDataType.Short, 1, value.ToArray() );

            // Moved data first, then the new IFD at the next word boundary.
            stream.SetLength( shift );
            stream.Position = shift;
            // AddEntry has already appended its larger values to encoded, so they are written
            // along with it.
            stream.Write( encoded.GetBuffer(), 0, (int)encoded.Length );
            // The IFD also starts on a word boundary. Data ending at 1503 puts it at 1504.
            uint ifd = (uint)( ( stream.Position + 1 ) & ~1L );
            stream.Position = ifd;
            MemoryStream ifdBytes = new MemoryStream();
            Write( ifdBytes, (ushort)entries.Count );
            foreach( byte[] entry in entries )
                ifdBytes.Write( entry, 0, 12 );
            // The next-IFD offset is 0 here. InsertPage sets the real link afterwards.
            Write( ifdBytes, (uint)0 );
            stream.Write( ifdBytes.GetBuffer(), 0, (int)ifdBytes.Length );
            rangeList.Add( new ByteRange( shift, (uint)( stream.Position - shift ), 0 ) );
            return ifd;
        } /* AppendEncodedPage */

        /// <summary>
        /// Adds an entry, in order of identifiers, unless the page has it; values of more than four
        /// bytes are appended to the encoded data.
        /// </summary>
        private void AddEntry( List<ushort> ids, List<byte[]> entries, MemoryStream encoded, uint shift,
            TiffTagId id, TiffTagDataType type, uint count, byte[] value )
        {
            // An id that is already present keeps the encoder's entry.
            if( ids.Contains( (ushort)id ) )
                return;
            MemoryStream entry = new MemoryStream( 12 );
            Write( entry, (ushort)id );
            Write( entry, (ushort)type );
            Write( entry, count );
            // Values of up to four bytes are left-justified in the value field. SetLength pads the
            // entry to 12 bytes with zeros.
            if( value.Length <= 4 )
            {
                entry.Write( value, 0, value.Length );
                entry.SetLength( 12 );
            }
            else
            {
                // Larger values go to the next word boundary of the encoded data. Adding shift
                // gives the offset they will have once encoded is written at shift.
                encoded.Position = ( encoded.Length + 1 ) & ~1L;
                Write( entry, (uint)encoded.Position + shift );
                encoded.Write( value, 0, value.Length );
            }
            // The new entry is inserted before the first larger id, so entries stay in ascending
            // id order, as TIFF requires within an IFD.
            int at = 0;
            while( at < ids.Count && ids[at] < (ushort)id )
                at++;
            ids.Insert( at, (ushort)id );
            entries.Insert( at, entry.ToArray() );
        } /* AddEntry */

        /// <summary>
        /// Changes the byte order of the values of a field, stored at the given offset.
        /// </summary>
        private void SwapValues( MemoryStream ms, uint offset, ushort type, uint len )
        {
            int size = TiffTag.SizeOfType( type );
            // A rational is two 32-bit words, and each is swapped on its own, so 3 rationals
            // become 6 words of 4 bytes.
            if( type == (ushort)TiffTagDataType.Rational || type == (ushort)TiffTagDataType.SRational )
            {
                size = 4;
                len *= 2;
            }
            // Single-byte values have no byte order.
            if( size == 1 )
                return;
            byte[] buffer = ms.GetBuffer();
            for( uint k = 0; k < len; k++ )
                Array.Reverse( buffer, (int)( offset + k * size ), size );
        } /* SwapValues */
    }

    public sealed partial class TiffPage
    {
        /// <summary>
        /// Initializes a page of the file whose IFD is at the given offset.
        /// </summary>
        internal TiffPage( TiffFile file, int index, uint ifdOffset )
        {
            // Takes the file's stream, reader, writer and byte order when the page is created.
            this.file = file;
            this.index = index;
            this.ifdOffset = ifdOffset;
            this.stream = file.BaseStream;
            this.reader = file.Reader;
            this.writer = file.Writer;
            this.isLittleEndianOrder = file.IsLittleEndian;
            this.tagList = new TiffTagCollection();
            this.rangeTable = new RangeList();
        } /* TiffPage */

        internal void SetIndex( int index )
        {
            this.index = index;
        }

        /// <summary>
        /// Reads the IFD and the page's parameters; a new page must be a valid last IFD.
        /// </summary>
        internal void Load( bool newPage )
        {
            // The entry count of the IFD must lie inside the stream.
            if( ifdOffset + EntryCountSize > stream.Length )
                TiffFileException.ThrowError( TiffFileException.ErrorCode.InvalidOffset );
            stream.Position = ifdOffset;
            try
            {
                // A new page is read with TryReadTags, whose false becomes InvalidPageData, while
                // existing pages use ReadTags. A read past the end also becomes InvalidPageData.
                if( newPage )
                {
                    if( !TryReadTags() )
                        TiffFileException.ThrowError( TiffFileException.ErrorCode.InvalidPageData );
                }
                else
                    ReadTags();
            }
            catch( EndOfStreamException )
            {
                TiffFileException.ThrowError( TiffFileException.ErrorCode.InvalidPageData );
            }

            imageWidth = (int)GetValue( TiffTagId.ImageWidth, 0 );
            imageHeight = (int)GetValue( TiffTagId.ImageLength, 0 );
            channelCount = (int)GetValue( TiffTagId.SamplesPerPixel, 1 );
            TiffTag bitsTag = tagList.FindTag( TiffTagId.BitsPerSample );
            bitDepth = 0;
            // Without BitsPerSample each channel counts one bit. Otherwise the bits of all
            // channels add up, so 8,8,8 gives 24.
            if( bitsTag == null )
                bitDepth = channelCount;
            else
                foreach( long bits in ToLongs( bitsTag.ReferencedData ) )
                    bitDepth += (int)bits;
            compressionType = ParseCompression( (int)GetValue( TiffTagId.Compression, 1 ) );
            // Without RowsPerStrip the whole image is one strip.
            rowsPerStrip = (int)GetValue( TiffTagId.RowsPerStrip, (uint)imageHeight );
            predictor = (int)GetValue( TiffTagId.Predictor, 1 );
            dataOffsetTag = tagList.FindTag( TiffTagId.StripOffsets ) ?? tagList.FindTag( TiffTagId.TileOffsets );
            dataLengthTag = tagList.FindTag( TiffTagId.StripByteCounts ) ?? tagList.FindTag( TiffTagId.TileByteCounts );

            // Resolution unit 3 is centimetres.
            float unit = GetValue( TiffTagId.ResolutionUnit, 2 ) == 3 ? 2.54f : 1f;
            // 118.11 pixels per centimetre times 2.54 gives 300 dpi. A missing unit counts as
            // inches.
            horizontalDpi = GetResolution( TiffTagId.XResolution ) * unit;
            verticalDpi = GetResolution( TiffTagId.YResolution ) * unit;
        } /* Load */

        private uint GetValue( TiffTagId id, uint defaultValue )
        {
            TiffTag tag = tagList.FindTag( id );
            if( tag == null || tag.Len == 0 )
                return defaultValue;
            // Only the first value is used.
            return (uint)ToLongs( tag.ReferencedData )[0];
        }

        private float GetResolution( TiffTagId id )
        {
            TiffTag tag = tagList.FindTag( id );
            if( tag == null || tag.Len == 0 )
                return 0;
            Rational[] value = tag.ReferencedData as Rational[];
            // A missing tag, non-rational data or a zero denominator gives 0.
            if( value == null || value[0].Denominator == 0 )
                return 0;
            return (float)value[0].Numerator / value[0].Denominator;
        }

        private static long[] ToLongs( object data )
        {
            Array array = data as Array;
            // ASCII data comes back as a string, not an array, and is rejected here.
            if( array == null )
                TiffFileException.ThrowError( TiffFileException.ErrorCode.InvalidTagData );
            long[] result = new long[array.Length];
            for( int i = 0; i < result.Length; i++ )
                result[i] = Convert.ToInt64( array.GetValue( i ) );
            return result;
        }
    }

    public sealed partial class TiffTag
    {
        /// <summary>
        /// Initializes a tag of a page, read with <see cref="readFrom"/>.
        /// </summary>
        internal TiffTag( TiffFile file, TiffPage page )
        {
            this.file = file;
            this.parentPage = page;
            this.stream = file.BaseStream;
            this.reader = file.Reader;
            this.writer = file.Writer;
            this.littleEndian = file.IsLittleEndian;
        } /* .ctor */

        /// <summary>
        /// Reads the directory entry at the current position of the stream.
        /// </summary>
        /// <returns>false when the entry is not a valid directory entry.</returns>
        internal bool readFrom()
        {
            // All 12 bytes are read before any check, so the stream stands at the next entry even
            // when false is returned.
            tagOffset = (uint)stream.Position;
            tagId = Read();
            dataType = Read();
            valueCount = getUint();
            valueOffset = getUint();
            // Types outside Byte..Ifd are not valid.
            if( dataType < (ushort)TiffTagDataType.Byte || dataType > (ushort)TiffTagDataType.Ifd )
                return false;
            long size = (long)valueCount * GetTypeSize( dataType );
            // Only values longer than four bytes lie at valueOffset, and they must end inside the
            // stream. For example, 3 Shorts (6 bytes) at 5000 need a stream of at least 5006
            // bytes.
            if( size > 4 && valueOffset + size > stream.Length )
                return false;
            return true;
        } /* readFrom */

        /// <summary>
        /// Writes the directory entry back to the stream.
        /// </summary>
        internal void Save()
        {
            stream.Position = tagOffset;
            ushort id = tagId;
            ushort type = dataType;
            // BinaryWriter writes little-endian, so for a big-endian file the id and type are
            // swapped by hand: 0x0103 becomes 0x0301.
            if( !littleEndian )
            {
                id = (ushort)( ( id << 8 ) | ( id >> 8 ) );
                type = (ushort)( ( type << 8 ) | ( type >> 8 ) );
            }
            writer.Write( id );
            writer.Write( type );
            Write( valueCount );
            Write( valueOffset );
        } /* Save */

        /// <summary>
        /// Gets the values of the tag: a string for ASCII, a byte array for bytes and undefined
        /// data, else an array of the type's values.
        /// </summary>
        public object ReferencedData
        {
            get
            {
                int size = GetTypeSize( dataType );
                long total = (long)size * valueCount;
                // Values of up to four bytes sit in the entry after the id, type and count fields.
                // Larger ones sit at valueOffset.
                stream.Position = total <= 4 ? tagOffset + IdLength + TypeLength + ValueLength : valueOffset;
                byte[] raw = reader.ReadBytes( (int)total );
                // A read cut short by the end of the stream is rejected.
                if( raw.Length < total )
                    TiffFileException.ThrowError( TiffFileException.ErrorCode.InvalidTagData );
                int count = (int)valueCount;
                switch( dataType )
                {
                    case (ushort)TiffTagDataType.Ascii:
                        // Trailing NUL terminators are dropped.
                        return Encoding.ASCII.GetString( raw ).TrimEnd( '\0' );
                    case (ushort)TiffTagDataType.Short:
                    case (ushort)TiffTagDataType.SShort:
                        {
                            ushort[] values = new ushort[count];
                            for( int i = 0; i < count; i++ )
                                values[i] = (ushort)ToUInt( raw, i * 2, 2 );
                            if( dataType == (ushort)TiffTagDataType.Short )
                                return values;
                            // SShort reuses the Short reading and reinterprets the bits, so 0xFFFF
                            // becomes -1.
                            return Array.ConvertAll( values, v => (short)v );
                        }
                    case (ushort)TiffTagDataType.Long:
                    case (ushort)TiffTagDataType.SLong:
                    case (ushort)TiffTagDataType.Float:
                    case (ushort)TiffTagDataType.Ifd:
                        {
                            uint[] values = new uint[count];
                            for( int i = 0; i < count; i++ )
                                values[i] = ToUInt( raw, i * 4, 4 );
                            if( dataType == (ushort)TiffTagDataType.SLong )
                                return Array.ConvertAll( values, v => (int)v );
                            if( dataType == (ushort)TiffTagDataType.Float )
                                return Array.ConvertAll( values, v => BitConverter.ToSingle( BitConverter.GetBytes( v ), 0 ) );
                            return values;
                        }
                    case (ushort)TiffTagDataType.Rational:
                    case (ushort)TiffTagDataType.SRational:
                        {
                            Rational[] rational = new Rational[count];
                            SRational[] srational = new SRational[count];
                            for( int i = 0; i < count; i++ )
                            {
                                uint numerator = ToUInt( raw, i * 8, 4 );
                                uint denominator = ToUInt( raw, i * 8 + 4, 4 );
                                if( dataType == (ushort)TiffTagDataType.Rational )
                                    rational[i] = new Rational( numerator, denominator );
                                else
                                    srational[i] = new SRational( (int)numerator, (int)denominator );
                            }
                            if( dataType == (ushort)TiffTagDataType.Rational )
                                return rational;
                            return srational;
                        }
                    case (ushort)TiffTagDataType.SByte:
                        // Signed bytes need no byte order.
                        return Array.ConvertAll( raw, v => (sbyte)v );
                    case (ushort)TiffTagDataType.Double:
                        {
                            double[] values = new double[count];
                            for( int i = 0; i < count; i++ )
                            {
                                // Each double is reversed in raw when the file's byte order
                                // differs from the machine's.
                                if( littleEndian != BitConverter.IsLittleEndian )
                                    Array.Reverse( raw, i * 8, 8 );
                                values[i] = BitConverter.ToDouble( raw, i * 8 );
                            }
                            return values;
                        }
                    // Byte, Undefined and any other type come back as the raw bytes.
                    default:
                        return raw;
                }
            }
        } /* ReferencedData */

        private uint ToUInt( byte[] raw, int start, int size )
        {
            uint value = 0;
            for( int i = 0; i < size; i++ )
            {
                // Builds the value from its most significant byte first, so little-endian 01 02
                // gives 0x0201.
                int at = littleEndian ? start + size - 1 - i : start + i;
                value = ( value << 8 ) | raw[at];
            }
            return value;
        }

        internal static int SizeOfType( ushort type )
        {
            return GetTypeSize( type );
        }

        /// <summary>
        /// Whether the field holds an array of offsets of image data (the strip data of
        /// <see cref="IsStripData"/>).
        /// </summary>
        internal static bool IsStripOffsets( ushort id, uint len )
        {
            // With a single value the offset sits inside the entry itself rather than in an array
            // elsewhere.
            return ( id == (ushort)TiffTagId.StripOffsets || id == 288 || id == (ushort)TiffTagId.TileOffsets ) && len > 1;
        }
    }
}
