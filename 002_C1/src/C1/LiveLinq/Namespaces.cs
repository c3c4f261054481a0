// Namespaces that files of the part import while using nothing from them here.
namespace C1.LiveLinq.TypeExtensions
{
}

namespace C1.LiveLinq.Debugging
{
}

namespace C1.LiveLinq.Properties
{
}
