// Stand-in for FullSerializer (jacobdufault/fullserializer): fsSerializer and fsResult, handing the
// work to System.Text.Json. As FullSerializer does by default, public instance fields are written,
// enums by name; [fsIgnore] fields, properties, and fields holding engine objects (Sprite,
// GameObject…, which a save cannot hold) are left out.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace FullSerializer {
    public class fsSerializer {
        internal static readonly JsonSerializerOptions Options = new JsonSerializerOptions {
            IncludeFields = true,
            Converters = { new JsonStringEnumConverter() },
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { KeepSerializedFields } },
        };

        static void KeepSerializedFields(JsonTypeInfo info) {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            for (int i = info.Properties.Count - 1; i >= 0; i--) {
                var field = info.Properties[i].AttributeProvider as FieldInfo;
                if (field == null || field.IsDefined(typeof(fsIgnoreAttribute), true) || HoldsEngineObject(field.FieldType))
                    info.Properties.RemoveAt(i);
            }
        }

        static bool HoldsEngineObject(Type type) {
            if (type.IsArray) type = type.GetElementType();
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) type = type.GetGenericArguments()[0];
            return typeof(UnityEngine.Object).IsAssignableFrom(type);
        }

        public fsResult TrySerialize<T>(T instance, out fsData data) {
            try {
                data = new fsData(JsonSerializer.SerializeToNode(instance, Options));
                return fsResult.Success;
            } catch (Exception e) when (e is JsonException || e is NotSupportedException) {
                data = null;
                return fsResult.Fail(e.Message);
            }
        }

        /// <summary>Reads the data into a new object of type T that replaces instance.</summary>
        public fsResult TryDeserialize<T>(fsData data, ref T instance) {
            try {
                instance = data.node.Deserialize<T>(Options);
                return fsResult.Success;
            } catch (Exception e) when (e is JsonException || e is NotSupportedException) {
                return fsResult.Fail(e.Message);
            }
        }
    }

    public struct fsResult {
        bool failed;
        string message;

        public static readonly fsResult Success = new fsResult();
        public static fsResult Fail(string warning) { return new fsResult { failed = true, message = warning }; }

        public fsResult AssertSuccessWithoutWarnings() {
            if (failed) throw new Exception(message);
            return this;
        }
    }
}
