/*
 * Platform setting holding a socket timeout as a TimeSpan.
 */
using System;

namespace QuavoRo.DTO
{
	public class PlatformInfo
	{
		public TimeSpan SocketTimeout { get; set; }
	}
}
