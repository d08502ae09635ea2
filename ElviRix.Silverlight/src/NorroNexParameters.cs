/*
 * Creates one shared Parameters instance in the static constructor and exposes it through a
 * read-only static property.
 */
namespace ElviRix.Silverlight
{
    public class NorroNexParameters
    {
        static NorroNexParameters()
        {
            Parameters = new Parameters();
        }

        public NorroNexParameters()
        {


        }

        public static Parameters Parameters { get; private set; }

    }
}
