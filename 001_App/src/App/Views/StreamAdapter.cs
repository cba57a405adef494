using System.Windows;

namespace App.Views
{
	internal sealed class StreamAdapter : CodecStream
	{
		public override int Read(ref byte[] buffer, int offset, int count)
		{
			try
			{
				if (InnerTransform == null)
				{
					return 0;
				}
				// A null buffer is replaced with an empty array before delegating, so the caller's
				// reference is updated through ref.
				if (buffer == null)
				{
					buffer = new byte[0];
				}
				return InnerTransform.Read(ref buffer, offset, count);
			}
			catch
			{
				return 0;
			}
		}

		public override int Write(byte[] buffer, int offset, int count)
		{
			try
			{
				if (buffer == null)
				{
					return 0;
				}
				// A stream is created on the first write. Every later write resets the existing
				// stream before writing.
				if (InnerTransform == null)
				{
					InnerTransform = new DefaultStream();
				}
				else
				{
					InnerTransform.Reset();
				}
				return InnerTransform.Write(buffer, offset, count);
			}
			catch
			{
				return 0;
			}
		}
	}
}
