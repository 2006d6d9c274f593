using System;
using System.Text;

namespace GarreNo
{
	/// <summary>
	/// Summary description for StringBuffer.
	/// </summary>
	internal class StringBuffer
	{
		// The buffer for the status bar info
		private string [] buffer;

		// Index to the start of the buffer
		private int startIdx;

		// Index to the end of the buffer
		private int endIdx;

		/// <summary>
		/// Constructor for the StringBuffer class.
		/// buffer is initialized.
		/// </summary>
		/// <param name="size"></param>
		public StringBuffer(int size)
		{
			BufferSize = size;

			// A startIdx of -1 marks an empty buffer. GetBuffer returns an empty string while it
			// holds.
			startIdx = -1;
			endIdx = 0;
		}

		/// <summary>
		/// Gets and sets the size of the buffer
		/// </summary>
		public int BufferSize
		{
			get 
			{
				return buffer.Length;
			}
			set 
			{
				// Resize the buffer
				buffer = new string [value];
				// Resizing allocates a new array and resets the indexes, so every entry held
				// before the resize is discarded.
				Initialize();
			}
		}

		/// <summary>
		/// Intinitializes the buffer.
		/// </summary>
		private void Initialize()
		{
			startIdx = -1;
			endIdx = 0;
		}

		/// <summary>
		/// Adds a string to the buffer.
		/// </summary>
		/// <param name="s"></param>
		public void AddString(string s)
		{
			// endIdx always points at the next slot to fill. The write happens before the wrap
			// check, so the size must be at least 1.
			buffer[endIdx++] = s;
			
			// If the buffer exceeds the endind index bounderies then reset it back to zero
			if (endIdx == buffer.Length) 
			{
				endIdx = 0;
			}

			// If the slot just written was the beginning then move the beggining up 1
			if ((endIdx + buffer.Length - 1) % buffer.Length == startIdx) 
			{
				// When the slot just written is the start, the oldest entry has just been
				// overwritten, so the start moves past it. For example, with size 3, the fourth add
				// writes slot 0 and moves start to 1.
				startIdx++;

				// Reset the beggining if it exceeds the bounderies
				if (startIdx == buffer.Length) 
				{
					startIdx = 0;
				}
			}

			// If this is the first row being appended then reset the startIdx
			if (startIdx == -1) 
			{
				// This only happens on the first add after construction or after a read.
				startIdx = 0;
			}
		}

		/// <summary>
		/// Gets all the strings in the buffer in order.
		/// </summary>
		/// <returns></returns>
		public string GetBuffer()
		{
			if (startIdx == -1) 
			{
				// nothing in the buffer
				return "";
			}

			StringBuilder sbuf = new StringBuilder();
			if (startIdx >= endIdx) 
			{
				for (int i = startIdx; i < buffer.Length; i++) 
				{
					sbuf.Append(buffer[i] + "\n");
				}

				for (int i = 0; i < endIdx; i++) 
				{
					sbuf.Append(buffer[i] + "\n");
				}
			}
			else 
			{
				for (int i = startIdx; i < endIdx; i++ ) 
				{
					sbuf.Append(buffer[i] + "\n");
				}
			}

			// Reading empties the buffer, so each entry is handed out at most once.
			Initialize();

			return sbuf.ToString();
		}
	}
}
