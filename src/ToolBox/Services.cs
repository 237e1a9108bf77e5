// Imported by StartCustomButton; no type of it is used.
namespace ToolBox.Services
{
}
