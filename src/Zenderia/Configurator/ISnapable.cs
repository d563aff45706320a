namespace Zenderia.Configurator
{
    /// <summary>
    /// What the snap manager shows or hides while snapping.
    /// </summary>
    public interface ISnapable
    {
        bool visible { get; set; }
    }
}
