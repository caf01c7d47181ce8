using System;
using System.Reactive.Linq;
using System.Threading;

namespace Plugin.Sdk.Wpf
{
	public static class ObservableExtensions
	{
		/// <summary>
		/// Starts the observable (a command's execution) without waiting for it.
		/// </summary>
		public static IObservable<T> RunAsync<T>(this IObservable<T> source) => source.RunAsync(CancellationToken.None);
	}
}
