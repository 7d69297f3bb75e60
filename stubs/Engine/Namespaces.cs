// Stands in for the host game's engine. src/ imports these namespaces of it without naming a
// type from them; a namespace needs a type to exist, so each holds one empty marker.
namespace Engine.Audio { internal static class Namespace { } }
namespace Engine.Dsp { internal static class Namespace { } }
namespace Engine.Input { internal static class Namespace { } }
