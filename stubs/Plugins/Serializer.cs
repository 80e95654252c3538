// Stand-in for the Serialization.Serializer helper the scripts use: BinaryFormatter to and from files and streams.
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;

namespace Serialization
{
	public static class Serializer
	{
		public static void SaveToFile(string path, object data) { File.WriteAllBytes(path, Bytes(data)); }

		// Serialized on the caller's thread (the data may change after), written in the background.
		public static Task SaveToFileAsync(string path, object data) => File.WriteAllBytesAsync(path, Bytes(data));

		public static Task<T> LoadFromStreamAsync<T>(Stream stream) => Task.FromResult((T)new BinaryFormatter().Deserialize(stream));

		static byte[] Bytes(object data)
		{
			var ms = new MemoryStream();
			new BinaryFormatter().Serialize(ms, data);
			return ms.ToArray();
		}
	}
}
