/*
 * Data holder for a named flap preset. It defaults to brightness 0, flap position "270" and heater
 * mode "0", and leaves Name null.
 */
namespace BrireLia.FP1.ControlPanel
{
    public class FlapPresetDto
    {
        public string Name { get; set; }
        public int Brightness { get; set; }
        public string FlapPosition { get; set; }
        public string FlapHeaterMode { get; set; }

        public FlapPresetDto()
        {
            Brightness = 0;
            FlapPosition = "270";
            FlapHeaterMode = "0";
        }        
    }
}
