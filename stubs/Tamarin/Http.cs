// Stand-in for the Tamarin.Http plugin: only the namespace that NetworkMethod.cs imports; nothing
// in it is called.
namespace Tamarin.Http
{
}
