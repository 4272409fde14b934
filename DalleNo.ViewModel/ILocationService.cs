using System.Threading.Tasks;
using DalleNo.SharedKernel;

namespace DalleNo.ViewModel
{
    /// <summary>
    /// The device position. Start before asking and Stop afterwards; a position of 0,0 means no fix.
    /// </summary>
    public interface ILocationService
    {
        void Start();
        void Stop();
        bool IsAvailable();
        /// <summary>The last known position.</summary>
        Task<Coordinate> GetPosition();
        /// <summary>Waits for a fresh position from location updates.</summary>
        Task<Coordinate> GetPositionWithUpdates();
        /// <summary>The last position an update brought, null before any.</summary>
        Coordinate Location { get; }
    }
}
