// Stand-in for FullSerializer (jacobdufault/fullserializer): fsData, the serialized form, with
// fsJsonParser and fsJsonPrinter to read it from and write it to JSON text (System.Text.Json).
using System.Text.Json;
using System.Text.Json.Nodes;

namespace FullSerializer {
    public sealed class fsData {
        internal readonly JsonNode node;
        internal fsData(JsonNode node) { this.node = node; }
    }

    public static class fsJsonParser {
        public static fsData Parse(string input) {
            return new fsData(JsonNode.Parse(input));
        }
    }

    public static class fsJsonPrinter {
        public static string PrettyJson(fsData data) {
            return data.node.ToJsonString(new JsonSerializerOptions { WriteIndented = true });
        }
    }
}
