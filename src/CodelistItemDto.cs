/*
 * Plain data holder that pairs a string Name with a string Value.
 */
namespace BrireLia.FP1.ControlPanel
{
    public class CodelistItemDto
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
