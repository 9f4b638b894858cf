/*
 * Factory that creates a new instance of T without arguments.
 */
namespace Rules
{
    public interface IObjectCreator<T>
    {
        T Create();
    }
}
