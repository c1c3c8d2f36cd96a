/*
 * Holds the title of one menu row, its only data.
 */
namespace CustomRenderer
{
    public class MasterDetailPage1MasterMenuItem
    {
        public string Title { get; set; }
    }
}
