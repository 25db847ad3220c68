namespace TALVIDEX.Common.Render
{
    /// <summary>
    /// One render batch holding device resources.
    /// </summary>
    public interface IRenderGroup
    {
        void Dispose();
    }
}
