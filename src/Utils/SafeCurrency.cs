// Imported by DebugCheatPanel; no type of it is used.
namespace Utils.SafeCurrency
{
}
