/*
 * The kinds of save; Manual is its only member.
 */
namespace VM
{
    public enum ESaveType
    {
        Manual,
    }
}
