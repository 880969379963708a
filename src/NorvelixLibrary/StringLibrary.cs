// Imported by the practice manager; it holds nothing the scripts use.
namespace NorvelixLibrary.StringLibrary
{
}
