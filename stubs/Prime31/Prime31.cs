// A plain stand-in for the Prime31 plugins: only the namespace, so `using Prime31;` compiles (nothing from it is used).
namespace Prime31
{
	internal class Placeholder { }
}
