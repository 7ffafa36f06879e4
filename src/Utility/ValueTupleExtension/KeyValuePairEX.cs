// The tiling settings import this namespace; KeyValuePair's own Deconstruct splits their pairs.
namespace ValueTupleExtension
{
}
