/*
 * Declares an empty class Storage with no members.
 */
namespace System.Windows
{
    class Storage
    {

    }
}
