// Stand-in for the MsgPack object packer (MsgPack.ObjectPacker): packs an object's fields as a
// MessagePack map of field name to value and back, with the byte work done by the MessagePack package.
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using MessagePack;

namespace MsgPack
{
    /// <summary>
    /// Pack walks an object recursively through Write. Strings, numbers, bools, enums and byte
    /// arrays go out as MessagePack values and lists as arrays. Anything else becomes a map of its
    /// Fields, base class first, kept per type in a cache. Unpack reads back through Read, matching
    /// map keys to field names and skipping unknown keys. Reader errors come back wrapped in
    /// FormatException.
    /// </summary>
    public class ObjectPacker
    {
        static readonly ConcurrentDictionary<Type, FieldInfo[]> fieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();

        public byte[] Pack(object o)
        {
            var buffer = new ArrayBufferWriter<byte>();
            var writer = new MessagePackWriter(buffer);
            Write(ref writer, o);
            writer.Flush();
            return buffer.WrittenSpan.ToArray();
        }

        public T Unpack<T>(byte[] data)
        {
            if (data == null) throw new FormatException("no data to unpack");
            var reader = new MessagePackReader(new ReadOnlyMemory<byte>(data));
            try
            {
                return (T)Read(ref reader, typeof(T));
            }
            catch (Exception e) when (e is MessagePackSerializationException || e is EndOfStreamException
                || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
                throw new FormatException("data does not unpack as " + typeof(T).Name + ": " + e.Message, e);
            }
        }

        // Instance fields, base class first and in declared order; fields of the engine's Object
        // classes themselves, [NonSerialized] ones, delegates and references to engine objects are left out.
        static FieldInfo[] Fields(Type type)
        {
            return fieldCache.GetOrAdd(type, t =>
            {
                var chain = new List<Type>();
                for (Type c = t; c != null && c != typeof(object) && c != typeof(ValueType) && !IsEngineObjectClass(c); c = c.BaseType)
                    chain.Insert(0, c);
                return chain.SelectMany(c => c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .OrderBy(f => f.MetadataToken))
                    .Where(f => !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType) && !typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType))
                    .ToArray();
            });
        }

        static bool IsEngineObjectClass(Type t)
        {
            return typeof(UnityEngine.Object).IsAssignableFrom(t) && t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
        }

        static void Write(ref MessagePackWriter w, object o)
        {
            switch (o)
            {
                case null: w.WriteNil(); return;
                case string s: w.Write(s); return;
                case bool b: w.Write(b); return;
                case float f: w.Write(f); return;
                case double d: w.Write(d); return;
                case byte[] bytes: w.Write(bytes); return;
                case Enum e: w.Write(Convert.ToInt64(e)); return;
                case ulong ul: w.Write(ul); return;
                case char c: w.Write(c); return;
                case sbyte or byte or short or ushort or int or uint or long: w.Write(Convert.ToInt64(o)); return;
                case IList list:
                    w.WriteArrayHeader(list.Count);
                    foreach (object item in list) Write(ref w, item);
                    return;
            }
            FieldInfo[] fields = Fields(o.GetType());
            w.WriteMapHeader(fields.Length);
            foreach (FieldInfo f in fields)
            {
                w.Write(f.Name);
                Write(ref w, f.GetValue(o));
            }
        }

        static object Read(ref MessagePackReader r, Type type)
        {
            if (r.TryReadNil()) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return r.ReadString();
            if (type == typeof(bool)) return r.ReadBoolean();
            if (type == typeof(float)) return r.ReadSingle();
            if (type == typeof(double)) return r.ReadDouble();
            if (type == typeof(ulong)) return r.ReadUInt64();
            if (type == typeof(char)) return r.ReadChar();
            if (type.IsEnum) return Enum.ToObject(type, r.ReadInt64());
            if (type.IsPrimitive) return Convert.ChangeType(r.ReadInt64(), type);
            if (type == typeof(byte[]) && r.NextMessagePackType == MessagePackType.Binary) return r.ReadBytes()?.ToArray();
            if (type.IsArray)
            {
                Type elem = type.GetElementType();
                Array array = Array.CreateInstance(elem, r.ReadArrayHeader());
                for (int i = 0; i < array.Length; i++) array.SetValue(Read(ref r, elem), i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type elem = type.GetGenericArguments()[0];
                int count = r.ReadArrayHeader();
                var list = (IList)Activator.CreateInstance(type, count);
                for (int i = 0; i < count; i++) list.Add(Read(ref r, elem));
                return list;
            }
            if (type.IsAbstract || type.IsInterface || type == typeof(object))
                throw new FormatException("cannot unpack a value of type " + type.Name);

            object o = RuntimeHelpers.GetUninitializedObject(type);
            Dictionary<string, FieldInfo> byName = new Dictionary<string, FieldInfo>();
            foreach (FieldInfo f in Fields(type)) byName[f.Name] = f;
            int n = r.ReadMapHeader();
            for (int i = 0; i < n; i++)
            {
                string key = r.ReadString();
                if (key != null && byName.TryGetValue(key, out FieldInfo f))
                    f.SetValue(o, Read(ref r, f.FieldType));
                else
                    r.Skip();
            }
            return o;
        }
    }
}

namespace MsgPack.Serialization
{
    /// <summary>
    /// The packer in this stub never reads Id, because members go out in a map keyed by field name;
    /// in MsgPack.Cli, the Id gives the member's place in the packed array.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class MessagePackMemberAttribute : Attribute
    {
        public int Id { get; }
        public MessagePackMemberAttribute(int id) { Id = id; }
    }
}
