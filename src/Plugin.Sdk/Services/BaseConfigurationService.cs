/*
 * Caches a config object in memory, reading it from a JSON file the first time it is needed. Save
 * writes the config back to the file, replaces the cache and pushes the saved value to Changed
 * subscribers.
 */
using System;
using System.IO;
using System.Reactive.Subjects;
using Newtonsoft.Json;

namespace Plugin.Sdk.Services
{
	/// <summary>
	/// The plug-in's config in a JSON file.
	/// </summary>
	public class BaseConfigurationService<T> where T : new()
	{
		private readonly string _path;
		private readonly Subject<T> _changed = new Subject<T>();
		private T _current;

		public BaseConfigurationService(string path)
		{
			_path = path;
		}

		public IObservable<T> Changed => _changed;

		public T Get()
		{
			// The file is read only while the cache is null; after that Get returns the cached
			// object until Load or Save replaces it.
			if (_current == null)
				Load();
			return _current;
		}

		public T Load()
		{
			// A missing file yields a fresh default T, which is not written to disk until Save is
			// called.
			_current = File.Exists(_path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(_path)) : new T();
			return _current;
		}

		public void Save(T config)
		{
			File.WriteAllText(_path, JsonConvert.SerializeObject(config, Formatting.Indented));
			// The cache and the subscribers get the same instance that was saved, so later changes
			// to it show through Get.
			_current = config;
			_changed.OnNext(config);
		}
	}
}
