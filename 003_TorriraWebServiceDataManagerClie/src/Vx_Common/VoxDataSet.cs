/*
 * Wraps a DataSet as an IVoxDataSet; DataSet returns the same instance that was passed to the
 * constructor.
 */
using System.Data;

namespace Vx_Common
{
    public class VoxDataSet : IVoxDataSet
    {
        private readonly DataSet m_dataSet;

        public VoxDataSet(DataSet _dataSet)
        {
            m_dataSet = _dataSet;
        }

        public DataSet DataSet
        {
            get { return m_dataSet; }
        }
    }
}
