// Stand-in for Tekla Structures' Open API: namespace Tekla.Structures (Identifier, TeklaStructuresSettings) and the
// namespaces src/ imports without using a type (one placeholder type each, so that the namespaces exist).
namespace Tekla.Structures
{
    public class Identifier
    {
        public int ID { get; }

        public Identifier() { }
        public Identifier(int id) { ID = id; }
    }

    public static class TeklaStructuresSettings
    {
        // No Tekla installation here: no advanced option is set, the value stays as it is.
        public static bool GetAdvancedOption(string name, ref string value) { return false; }
    }
}

namespace Tekla.Structures.Model.Operations { public static class Operation { } }
namespace Tekla.Structures.ModelInternal { public static class Placeholder { } }
namespace Tekla.Structures.Catalogs { public class CatalogHandler { } }
namespace Tekla.Structures.Datatype { public static class Placeholder { } }
