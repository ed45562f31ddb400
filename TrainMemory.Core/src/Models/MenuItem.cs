/*
 * Plain menu entry with an id, a display title and an image path.
 */
namespace TrainMemory.Core.Models
{
    public class MenuItem
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string ImageUrl { get; set; }
    }
}
