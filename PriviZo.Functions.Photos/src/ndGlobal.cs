// The using lines of ASyncUpdateListView name this namespace; nothing in it is used.
namespace PriviZo.ndGlobal
{
}
