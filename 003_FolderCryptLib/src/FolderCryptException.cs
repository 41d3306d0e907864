/*
 * Exception type for this library's own failures. It has the three usual constructors, with a
 * fixed default message, and a private deserialization constructor so that `[Serializable]`
 * instances can be rebuilt.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace FolderCryptLib
{
	[Serializable()]
	public sealed class FolderCryptException : Exception
	{
		public FolderCryptException() : base("FolderCrypt General Exception") 
		{ }
		public FolderCryptException(String message) : base(message)
		{ }
		public FolderCryptException(String message, Exception innerException) : base(message, innerException)
		{ }
		
		// Deserialization Constructor
		private FolderCryptException(SerializationInfo info, StreamingContext context) :
			base(info, context)
		{ }
	}
}
