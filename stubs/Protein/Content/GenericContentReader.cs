// Part of the content pipeline stand-in (see GameContentManager): the one generic ContentTypeReader, for every type
// without a reader of the project's own.
using System;
using System.Collections;
using System.IO;
using Microsoft.Xna.Framework.Content;

namespace Protein.Content {
/// <summary>
/// Reads what <see cref="XnbCompiler"/> wrote by the generic rule: a plain value; a list (count, items); or an object
/// (count, then member name and value), created when there is no existing instance to fill.
/// </summary>
public sealed class GenericContentReader<T> : ContentTypeReader<T> {
	protected override T Read(ContentReader input, T existingInstance) => (T)ReadRaw(input, typeof(T), existingInstance);

	static object ReadRaw(ContentReader input, Type t, object existing) {
		if (ContentValue.IsSimple(t)) return ContentValue.Read(input, t);
		int count = ((BinaryReader)input).Read7BitEncodedInt();
		Type item = ContentTypes.ItemType(t);
		if (item != null) {
			IList list = t.IsArray ? Array.CreateInstance(item, count) : (IList)(existing ?? Activator.CreateInstance(t, true));
			for (int i = 0; i < count; i++) {
				object v = ReadValue(input, item, null);
				if (t.IsArray) list[i] = v;
				else list.Add(v);
			}
			return list;
		}
		object obj = existing ?? Activator.CreateInstance(t, true);
		var members = ContentMember.Of(t);
		for (int i = 0; i < count; i++) {
			string name = input.ReadString();
			if (!members.TryGetValue(name, out var m)) throw new ContentLoadException($"{t.Name} has no content member '{name}'");
			object v = ReadValue(input, m.Type, m.CanSet ? null : m.Get(obj));
			if (m.CanSet) m.Set(obj, v);
		}
		return obj;
	}

	static object ReadValue(ContentReader input, Type t, object existing) =>
		ContentValue.IsSimple(t) ? ContentValue.Read(input, t) : input.ReadObject<object>(existing);
}
}
