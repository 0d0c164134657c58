// Stand-in for NAT.INFRA.MapViewStream: a view of a MemoryMappedFile as a Stream, over the BCL's view stream.
using System.IO;

namespace NAT.INFRA
{
    public class MapViewStream : Stream
    {
        private readonly Stream _view;

        public MapViewStream(Stream view)
        {
            _view = view;
        }

        public override bool CanRead => _view.CanRead;
        public override bool CanSeek => _view.CanSeek;
        public override bool CanWrite => _view.CanWrite;
        public override long Length => _view.Length;

        public override long Position
        {
            get { return _view.Position; }
            set { _view.Position = value; }
        }

        public override void Flush() => _view.Flush();
        public override int Read(byte[] buffer, int offset, int count) => _view.Read(buffer, offset, count);
        public override long Seek(long offset, SeekOrigin origin) => _view.Seek(offset, origin);
        public override void SetLength(long value) => _view.SetLength(value);
        public override void Write(byte[] buffer, int offset, int count) => _view.Write(buffer, offset, count);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _view.Dispose();
            base.Dispose(disposing);
        }
    }
}
