namespace Vx_Common
{
    /// <summary>
    /// A DataSet handed to or from a COM host.
    /// </summary>
    public interface IVoxDataSet
    {
    }
}
