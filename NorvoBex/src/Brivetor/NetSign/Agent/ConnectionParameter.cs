// 连接参数设置 ip地址/端口号/建联数量

namespace Brivetor.NetSign.Agent {
	/// <summary>
	/// NetSign连接参数类.
	/// </summary>
	class ConnectionParameter {
		internal string ip;
		internal int port;
		/// <summary>
		/// Defaults to 50, a value kept by the parameterless constructor and by the two-argument
		/// GetInstance.
		/// </summary>
		internal int maxConnections = 50;

		/// <summary>
		/// Copies all three fields from cp.
		/// </summary>
		internal ConnectionParameter(ConnectionParameter cp) {
			this.ip = cp.ip;
			this.port = cp.port;
			this.maxConnections = cp.maxConnections;
		}

		internal ConnectionParameter() { }

		public override string ToString() {
			return "IP:" + this.ip + " Port:" + this.port +
				" MaxConnections:" + this.maxConnections;
		}

		public void SetIP(string netsign_ip) {
			this.ip = netsign_ip;
		}

		public void SetPort(int netsign_port) {
			this.port = netsign_port;
		}

		public void SetMaxConnections(int maxConnections) {
			this.maxConnections = maxConnections;
		}

		/// <summary>
		/// Non-positive limits fall back to 50; for example, SetMaxConnections(0) or
		/// SetMaxConnections(-3) reads back as 50, while the field keeps the value that was stored.
		/// </summary>
		public int getMaxConnections() {
			if (this.maxConnections <= 0) {
				return 50;
			}
			return this.maxConnections;
		}

		public static ConnectionParameter GetInstance(string ip, int port) {
			ConnectionParameter cp = new ConnectionParameter();
			cp.ip = ip;
			cp.port = port;
			return cp;
		}

		public static ConnectionParameter GetInstance(string ip, int port, int maxConnections) {
			ConnectionParameter cp = new ConnectionParameter();
			cp.ip = ip;
			cp.port = port;
			cp.maxConnections = maxConnections;
			return cp;
		}
	}
}
