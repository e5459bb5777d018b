/*
 * Empty placeholder class with only a parameterless constructor.
 */
namespace MeteorGeneralXF.CustomControl
{
    public class CustomizeXCustomControl
    {
        public CustomizeXCustomControl() { }
    }
}
