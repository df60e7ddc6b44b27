using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace Alvorio.ZTBIntelligentEvaluation.Common
{
    /// <summary>
    /// This class stores a snap shot of all network interface.
    /// </summary>
    public class NetworkStatus : IEnumerable<NetworkInterface>
    {

        /// <summary>
        /// Key: NetworkInterface's id
        /// </summary>
        private Dictionary<string, NiStatusRecord> _status;

        /// <summary>
        /// Holds the values read at snapshot time, so later comparisons use these stored fields
        /// rather than what the live Interface reports now.
        /// </summary>
        public class NiStatusRecord
        {
            public NetworkInterface Interface { get; set; }
            public OperationalStatus OperationalStatus { get; set; }
            public NetworkInterfaceType Type { get; set; }
            public Int64 Speed { get; set; }

            public NiStatusRecord(NetworkInterface ni)
            {
                Interface = ni;
                // OperationalStatus, Type and Speed are value types, so they keep the snapshot
                // values even if the adapter changes afterwards.
                OperationalStatus = ni.OperationalStatus;
                Type = ni.NetworkInterfaceType;
                Speed = ni.Speed;
            }
        }

        /// <summary>
        /// Creates a snap shot of all NetworkInterface
        /// </summary>
        public NetworkStatus()
        {
            _status = new Dictionary<string, NiStatusRecord>();
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Add throws ArgumentException if two adapters report the same Id, so the whole
                // snapshot fails rather than dropping one.
                _status.Add(ni.Id, new NiStatusRecord(ni));
            }
        }

        /// <summary>
        /// accesser 
        /// </summary>
        public NetworkInterface this[string id]
        {
            get
            {
                // Throws KeyNotFoundException for an id not in the snapshot; check with Contains
                // first.
                return _status[id].Interface;
            }

            set
            {
                // Replaces only the interface object; the recorded status, type and speed stay as
                // captured.
                _status[id].Interface = value;
            }
        }

        /// <summary>
        /// judge whether the id is in the snap shot.
        /// </summary>
        public bool Contains(string id)
        {
            return _status.ContainsKey(id);
        }

        /// <summary>
        /// compares two shots and results the NetworkInterface with lower speed
        /// </summary>
        public IEnumerable<NetworkInterface> Slower(NetworkStatus lastStatus)
        {
            foreach (KeyValuePair<string, NiStatusRecord> ni in _status)
            {
                // Only adapters present in both snapshots are compared, so ones that appeared or
                // vanished never count as slower. Example: 100000000 before and 10000000 now is
                // yielded.
                if (lastStatus._status.ContainsKey(ni.Key) &&
                    lastStatus._status[ni.Key].Speed > ni.Value.Speed)
                    yield return ni.Value.Interface;
            }
        }

        /// <summary>
        /// compares two shots and results the NetworkInterface with higher speed
        /// </summary>
        public IEnumerable<NetworkInterface> Faster(NetworkStatus lastStatus)
        {
            foreach (KeyValuePair<string, NiStatusRecord> ni in _status)
            {
                // Same rule as Slower with the comparison reversed; equal speeds are never
                // yielded.
                if (lastStatus._status.ContainsKey(ni.Key) &&
                    lastStatus._status[ni.Key].Speed < ni.Value.Speed)
                    yield return ni.Value.Interface;
            }
        }

        /// <summary>
        /// Besides the Slower(NetworkStatus lastStatus) and 
        /// Faster(NetworkStatus lastStatus), 
        /// there maybe changes of the operational status of the
        /// NetworkInterface. This method compares the two shots and 
        /// result the NetworkInterface whose status is changed,
        /// including those that appeared or disappeared.
        /// </summary>
        public IEnumerable<NetworkInterface> Changed(NetworkStatus lastStatus)
        {
            foreach (KeyValuePair<string, NiStatusRecord> ni in _status)
            {
                // Results are produced lazily, so both snapshots are read only when the caller
                // enumerates.
                if (lastStatus._status.ContainsKey(ni.Key))
                {
                    if (lastStatus._status[ni.Key].OperationalStatus ==
                        ni.Value.OperationalStatus)
                        continue;
                    yield return ni.Value.Interface;
                }
                else
                {
                    // An adapter new in this snapshot counts as changed whatever its state.
                    yield return ni.Value.Interface;
                }
            }
            // Adapters that vanished are reported from the last snapshot, since this one no longer
            // holds them.
            foreach (KeyValuePair<string, NiStatusRecord> ni in lastStatus._status)
            {
                if(_status.ContainsKey(ni.Key))
                    continue;
                yield return ni.Value.Interface;
            }
        }

        /// <summary>
        /// This method compares tow shots and results the NetworkInterface 
        /// whose status has been changed to Up.
        /// </summary>
        public IEnumerable<NetworkInterface> Connected(NetworkStatus lastStatus)
        {
            foreach (KeyValuePair<string, NiStatusRecord> ni in _status)
            {
                if (lastStatus._status.ContainsKey(ni.Key))
                {
                    // Any earlier state other than Up, such as Down or Dormant, can lead to a
                    // connect.
                    if (lastStatus._status[ni.Key].OperationalStatus == 
                        OperationalStatus.Up)
                        continue;
                    if (ni.Value.OperationalStatus != OperationalStatus.Up)
                        continue;
                    yield return ni.Value.Interface;
                }
                else
                {
                    // A newly appeared adapter counts as connected only if it is already Up;
                    // vanished adapters never count here.
                    if (ni.Value.OperationalStatus != OperationalStatus.Up)
                        continue;
                    yield return ni.Value.Interface;
                }
            }
        }

        /// <summary>
        /// This method compares tow shots and results the NetworkInterface 
        /// whose status has been changed to Down.
        /// </summary>
        public IEnumerable<NetworkInterface> Disconnected(NetworkStatus lastStatus)
        {
            foreach (KeyValuePair<string, NiStatusRecord> ni in _status)
            {
                if (lastStatus._status.ContainsKey(ni.Key))
                {
                    // Only a move away from Up counts; Down to Dormant, for example, is ignored.
                    if (lastStatus._status[ni.Key].OperationalStatus !=
                        OperationalStatus.Up)
                        continue;
                    // Any state other than Up, not just Down, counts as disconnected.
                    if (ni.Value.OperationalStatus == OperationalStatus.Up)
                        continue;
                    yield return ni.Value.Interface;
                }
            }
            // A vanished adapter counts as disconnected only if it was Up in the last snapshot;
            // new adapters never count here.
            foreach (KeyValuePair<string, NiStatusRecord> ni in lastStatus._status)
            {
                if (_status.ContainsKey(ni.Key))
                    continue;
                if (ni.Value.OperationalStatus != OperationalStatus.Up)
                    continue;
                yield return ni.Value.Interface;
            }
        }

        /// <summary>
        /// The enumerator of the snap shot.
        /// </summary>
        public IEnumerator<NetworkInterface> GetEnumerator()
        {
            // Order follows the dictionary and is not guaranteed to match adapter order.
            foreach (KeyValuePair<string, NiStatusRecord> ni in _status)
            {
                yield return ni.Value.Interface;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            foreach (KeyValuePair<string, NiStatusRecord> ni in _status)
            {
                yield return ni.Value;
            }
        }
    }
}
