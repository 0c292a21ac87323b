// Stand-in for the LZ4Sharp library (the converter's compressor, the viewer's decompressor).
// It hands on to K4os.Compression.LZ4: Compress writes an LZ4 "pickle", whose header carries the
// uncompressed length, so Decompress knows the size of its result. One format for both sides.
using K4os.Compression.LZ4;

namespace LZ4Sharp
{
    public interface ILZ4Decompressor
    {
        byte[] Decompress(byte[] compressed);
    }

    public class LZ4Compressor32
    {
        public byte[] Compress(byte[] source)
        {
            return LZ4Pickler.Pickle(source);
        }
    }

    public static class LZ4DecompressorFactory
    {
        public static ILZ4Decompressor CreateNew()
        {
            return new PickleDecompressor();
        }

        private class PickleDecompressor : ILZ4Decompressor
        {
            public byte[] Decompress(byte[] compressed)
            {
                return LZ4Pickler.Unpickle(compressed);
            }
        }
    }
}
