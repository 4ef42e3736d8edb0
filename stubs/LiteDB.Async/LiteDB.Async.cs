// A stand-in for the LiteDB.Async package (not served): the board service only names its
// namespace, so the namespace is all there is.
namespace LiteDB.Async
{
}
