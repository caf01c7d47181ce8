/*
 * Marker interface for workers; it adds no members to IDisposable.
 */
using System;

namespace Plugin.Sdk.Interfaces
{
	public interface IWorker : IDisposable
	{
	}
}
