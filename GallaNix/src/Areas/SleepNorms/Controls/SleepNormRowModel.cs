/*
 * Holds a row caption and an untyped statistics object for the row view.
 */
namespace GallaNix.Areas.SleepNorms.Controls
{
    public sealed class SleepNormRowModel
    {
        public string Header
        {
            get;
            set;
        }

        public object Values
        {
            get;
            set;
        }
    }
}
