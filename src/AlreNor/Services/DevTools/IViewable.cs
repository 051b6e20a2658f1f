/*
 * Generic interface for objects that can return a view of type T.
 */
namespace AlreNor.Services.DevTools
{
    public interface IViewable<T>
    {
        T GetView();
    }
}
