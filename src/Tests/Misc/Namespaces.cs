// Namespaces that the tests' using lines name and that hold no types (empty ones are not seen across assemblies).
namespace GameCore.GridObjects { }
namespace GameCore.Interfaces { }
