using System;
using System.IO;
using System.Xml;

namespace MessageObject
{
	/// <summary>
	/// A provider for accessing the contents of a XML profile.
	/// </summary>
	public class XmlBuffer : IDisposable
	{
		private XmlBased profile;
		private XmlDocument document;
		private FileStream stream;
		internal bool IsDirty;

		internal XmlDocument GetDocument()
		{
			if (this.document == null)
			{
				this.document = new XmlDocument();

				if (this.stream != null)
				{
					this.stream.Position = 0;
					this.document.Load(this.stream);
				}
				else
				{
					this.profile.VerifyName();

					if (File.Exists(this.profile.Name) == true)
					{
						this.document.Load(this.profile.Name);
					}
				}
			}

			return this.document;
		}

		internal bool IsEmpty()
		{
			return (this.GetDocument().InnerXml == string.Empty);
		}

		/// <summary>
		/// Gets a value indicating the object's synchronization state.
		/// </summary>
		/// <remarks>
		/// The object has no immediate support for concurrent modifications.
		/// However, acquiring this variable's value from an external thread
		/// is guaranteed to be a thread-safe operation.
		/// </remarks>
		public bool NeedsFlushing
		{
			get
			{
				return this.IsDirty;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the underlying profile stream is locked.
		/// </summary>
		/// <remarks>
		/// Read-only mode uses a locking semantic in order to ensure that
		/// source files are not changed externally. However, in environments
		/// where some UI is presented and modifications to source files are
		/// to be expected, locks can be omitted.
		/// </remarks>
		public bool Locked
		{
			get
			{
				return (this.stream != null);
			}
		}

		internal XmlBuffer(XmlBased profile, bool lockFile)
		{
			this.profile = profile; // A reference used to trigger exceptions, if any.

			if (lockFile == true)
			{
				this.profile.VerifyName();

				if (File.Exists(this.profile.Name) == true)
				{
					this.stream = new FileStream(this.profile.Name,
						FileMode.Open, this.profile.ReadOnly ? FileAccess.Read :
						FileAccess.ReadWrite, FileShare.Read);
				}
			}
		}

		internal void LoadFromWriter(XmlTextWriter writer)
		{
			writer.Flush();
			writer.BaseStream.Position = 0;
			this.document.Load(writer.BaseStream);
			this.IsDirty = true;
		}

		/// <summary>
		/// Writes the profile contents to the source stream.
		/// </summary>
		/// <exception cref="InvalidOperationException">
		/// The provider has been closed.
		/// </exception>
		public void Flush()
		{
			if (this.profile == null)
			{
				throw new InvalidOperationException("database closed");
			}

			if (this.document != null)
			{
				if (this.stream == null)
				{
					this.document.Save(this.profile.Name);
				}
				else
				{
					this.stream.SetLength(0);
					this.document.Save(this.stream);
				}

				this.IsDirty = false;
			}
		}

		/// <summary>
		/// Resets the contents of the source document.
		/// </summary>
		/// <remarks>
		/// This operation doesn't change the source file directly since lazy file
		/// location access is expected, however, future accesses repopulate all
		/// data from the current source file.
		/// </remarks>
		/// <exception cref="InvalidOperationException">
		/// The namespace has been closed.
		/// </exception>
		public void Reset()
		{
			if (this.profile == null)
			{
				throw new InvalidOperationException("database closed");
			}

			this.document = null;
			this.IsDirty = false;
		}

		/// <summary>
		/// Closes the underlying source file stream.
		/// </summary>
		/// <remarks>
		/// If there are any pending changes, calling this method will flush them to disk.
		/// </remarks>
		public void Close()
		{
			if (this.profile != null)
			{
				if (this.IsDirty == true)
				{
					this.Flush();
				}

				this.document = null;

				if (this.stream != null)
				{
					this.stream.Close();
					this.stream = null;
				}

				if (this.profile != null)
				{
					this.profile.openBuffer = null;
				}

				this.profile = null;
			}
		}

		/// <summary>
		/// Releases all resources used by the current instance of
		/// the <b>XmlBuffer</b> class.
		/// </summary>
		public void Dispose()
		{
			this.Close();
		}
	}
}
