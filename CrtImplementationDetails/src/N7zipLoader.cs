/// <summary>
/// Declares an empty public class with no members, state or behavior.
/// </summary>
public class N7zipLoader
{
}
