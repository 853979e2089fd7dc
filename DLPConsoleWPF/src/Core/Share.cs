using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using System.Xml.Serialization;

namespace DLPConsoleWPF.Core
{
    /// <summary>
    /// Entity mapped to the "Share" table: one share of a host with its access risk and, once
    /// profiled, its content profile. The key is the host's id with the share's own id.
    /// </summary>
    [Table("Share")]
    public class Share
    {
        /// <summary>
        /// Idle (also read as Void) means no profiling runs or waits for this share.
        /// </summary>
        public enum ProfilingStates
        {
            Idle,
            Queued,
            Running,
            Void = Idle
        }

        public delegate void ProfilingStateChangedHandler(ProfilingStates state);

        private ProfilingStates _profilingState = ProfilingStates.Idle;
        private ShareProfile _profile;

        public Share()
        {
            Id = Guid.NewGuid();
        }

        public Guid Id { get; set; }
        public Guid HostId { get; set; }
        public virtual Host Host { get; set; }
        public string Name { get; set; }
        public int AccessRisk { get; set; }
        public long Risk { get; set; }
        public bool IsAdministrative { get; set; }
        public string SerializedProfile { get; set; }

        [NotMapped]
        public string UncPath
        {
            get { return string.Format(@"\\{0}\{1}", Host.Name, Name); }
        }

        /// <summary>
        /// Called on whatever thread changes the state.
        /// </summary>
        [NotMapped]
        public ProfilingStateChangedHandler ProfilingStateChanged { get; set; }

        [NotMapped]
        public ProfilingStates ProfilingState
        {
            get { return _profilingState; }
            set
            {
                if (_profilingState != value)
                {
                    _profilingState = value;
                    var handler = ProfilingStateChanged;
                    if (handler != null)
                        handler(value);
                }
            }
        }

        [NotMapped]
        public ShareProfile Profile
        {
            get
            {
                if (_profile == null)
                    LoadProfile();
                return _profile;
            }
        }

        /// <summary>
        /// Reads Profile back from SerializedProfile; an empty or unreadable one gives an empty
        /// profile.
        /// </summary>
        public void LoadProfile()
        {
            _profile = null;
            if (!string.IsNullOrEmpty(SerializedProfile))
            {
                try
                {
                    using (var reader = new StringReader(SerializedProfile))
                        _profile = (ShareProfile)new XmlSerializer(typeof(ShareProfile)).Deserialize(reader);
                }
                catch (InvalidOperationException ex)
                {
                    logger.Error("Share {0}: stored profile can't be read: {1}", Name, ex);
                }
            }
            if (_profile == null)
                _profile = new ShareProfile();
        }

        /// <summary>
        /// Stores Profile into SerializedProfile and saves it.
        /// </summary>
        public void SaveProfile()
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(ShareProfile)).Serialize(writer, Profile);
                SerializedProfile = writer.ToString();
            }
            lock (DLPDbContext.Instance.DbLock)
            {
                DLPDbContext.Instance.SaveChanges();
            }
        }

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
