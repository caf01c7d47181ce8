// Stand-in of the iikoFront host API (Resto.Front.Api): only the members that the plug-in calls.
using System;

namespace Resto.Front.Api.Exceptions
{
	public class EntityAlreadyInUseException : Exception
	{
		public EntityAlreadyInUseException(string message) : base(message)
		{
		}
	}
}
