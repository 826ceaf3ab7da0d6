/*
 * Reads a run of size-prefixed data blocks until a zero size byte, registering each block and
 * totalling the bytes consumed.
 */
namespace Localization
{
	internal class DataBlockSection : DataBlockParser
	{
		public DataBlockSection(TiffStreamReader reader, int offset) : base(reader, offset)
		{
		}

		public override void Parse()
		{
			this._reader.Position = this._offset;
			byte blockSize = this._reader.ReadByte();
			this._length = this._length + 1;
			blockSize = this._reader.ReadByte();
			while (blockSize > 0)
			{
				// Position minus one makes each block start at its own size byte.
				DataBlock block = new DataBlock(this._reader, (int)this._reader.Position - 1, blockSize);
				this._reader.Container.Blocks.Add(block);
				this._dataBlocks.Add(block);
				this._reader.Position += blockSize;
				this._length = this._length + blockSize + 1;
				blockSize = this._reader.ReadByte();
			}
			// Counts the terminating zero byte.
			this._length = this._length + 1;
		}
	}
}
