// Stand-in for the RSG promise library's Tuple (namespace RSG), which NuGet does not serve here:
// own code written from the callers (Media.cs and ShopAdmin.cs bind `Tuple` here, having no `using System;`).
namespace RSG
{
    public static class Tuple
    {
        public static Tuple<T1, T2> Create<T1, T2>(T1 item1, T2 item2)
        {
            return new Tuple<T1, T2>(item1, item2);
        }
    }

    public class Tuple<T1, T2>
    {
        public Tuple(T1 item1, T2 item2)
        {
            Item1 = item1;
            Item2 = item2;
        }

        public T1 Item1 { get; private set; }

        public T2 Item2 { get; private set; }
    }
}
