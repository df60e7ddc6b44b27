// Stand-in for DrabeRiaSharp.text.io (iTextSharp 5's random-access sources), which
// iTextSharp.LGPLv2.Core lacks: a source over a stream, a source made of byte ranges of another
// (a signature's /ByteRange), and a stream that reads a source from start to end.
using System;
using System.Collections.Generic;
using System.IO;

namespace DrabeRiaSharp.text.io
{
    public interface IRandomAccessSource
    {
        /// <summary>Reads up to len bytes at position into bytes; returns how many, or -1 past the end.</summary>
        int Get(long position, byte[] bytes, int off, int len);
        long Length { get; }
        void Close();
    }

    public class RandomAccessSourceFactory
    {
        public IRandomAccessSource CreateSource(Stream stream)
        {
            return new StreamSource(stream);
        }

        /// <summary>The parts of source given as (offset, length) pairs, one after another.</summary>
        public IRandomAccessSource CreateRanged(IRandomAccessSource source, long[] ranges)
        {
            return new RangedSource(source, ranges);
        }

        private sealed class StreamSource : IRandomAccessSource
        {
            private readonly Stream _stream;
            public StreamSource(Stream stream) { _stream = stream; }
            public long Length { get { return _stream.Length; } }
            public int Get(long position, byte[] bytes, int off, int len)
            {
                if (position >= _stream.Length) return -1;
                _stream.Seek(position, SeekOrigin.Begin);
                return _stream.Read(bytes, off, len);
            }
            public void Close() { _stream.Close(); }
        }

        private sealed class RangedSource : IRandomAccessSource
        {
            private readonly IRandomAccessSource _source;
            private readonly List<long[]> _parts = new List<long[]>(); // {offset in source, length, offset here}
            private readonly long _length;

            public RangedSource(IRandomAccessSource source, long[] ranges)
            {
                _source = source;
                long at = 0;
                for (int i = 0; i + 1 < ranges.Length; i += 2)
                {
                    _parts.Add(new[] { ranges[i], ranges[i + 1], at });
                    at += ranges[i + 1];
                }
                _length = at;
            }

            public long Length { get { return _length; } }

            public int Get(long position, byte[] bytes, int off, int len)
            {
                if (position >= _length) return -1;
                int total = 0;
                foreach (long[] part in _parts)
                {
                    if (len == 0) break;
                    if (position >= part[2] + part[1] || position < part[2]) continue;
                    long inPart = position - part[2];
                    int want = (int)Math.Min(len, part[1] - inPart);
                    int got = _source.Get(part[0] + inPart, bytes, off, want);
                    if (got <= 0) break;
                    total += got; off += got; len -= got; position += got;
                }
                return total == 0 ? -1 : total;
            }

            public void Close() { _source.Close(); }
        }
    }

    /// <summary>A read-only, seekable stream over a random-access source.</summary>
    public class RASInputStream : Stream
    {
        private readonly IRandomAccessSource _source;
        private long _position;

        public RASInputStream(IRandomAccessSource source) { _source = source; }

        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return true; } }
        public override bool CanWrite { get { return false; } }
        public override long Length { get { return _source.Length; } }
        public override long Position { get { return _position; } set { _position = value; } }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int n = _source.Get(_position, buffer, offset, count);
            if (n <= 0) return 0;
            _position += n;
            return n;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            switch (origin)
            {
                case SeekOrigin.Begin: _position = offset; break;
                case SeekOrigin.Current: _position += offset; break;
                default: _position = Length + offset; break;
            }
            return _position;
        }

        public override void Close() { _source.Close(); base.Close(); }
        public override void Flush() { }
        public override void SetLength(long value) { throw new NotSupportedException(); }
        public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
    }
}
