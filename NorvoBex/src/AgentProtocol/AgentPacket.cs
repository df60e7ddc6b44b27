namespace AgentProtocol
{
    /// <summary>
    /// The fields of one packet of the signing agent's socket protocol, missing from the parts (the
    /// namespace and class keep the names their callers give them). Serialization.PacketSerializer
    /// writes and reads them as tagged fields; ScanRecords.ScanRecord, the answer, adds its own fields;
    /// Networking.RemoteClient reads the result code (Version, negative on failure) and its message (Tag).
    /// Only the members the callers use; a field not set is null (false, 0); nothing sets Compressed yet.
    /// </summary>
    class AgentPacket
    {
        private string name;
        private string label;
        private int version;
        private string tag;
        private int version2;
        private bool ephemeral;
        private byte[] payload;
        private byte[] cipherText;
        private byte[] auxiliaryData;
        private bool armored;
        private byte[] certificateBytes;
        private string passphrase;
        private string nonce;
        private string signature;
        private string description;
        private bool compressed;

        public string GetName() { return name; }
        public void SetName(string value) { name = value; }

        public string GetLabel() { return label; }
        public void SetLabel(string value) { label = value; }

        /// <summary>The result code of an answer: negative when the agent reports a failure.</summary>
        public int GetVersion() { return version; }
        public void SetVersion(int value) { version = value; }

        /// <summary>The message that goes with the result code.</summary>
        public string GetTag() { return tag; }
        public void SetTag(string value) { tag = value; }

        public int GetVersion2() { return version2; }
        public void SetVersion2(int value) { version2 = value; }

        public bool GetEphemeral() { return ephemeral; }
        public void SetEphemeral(bool value) { ephemeral = value; }

        public byte[] GetPayload() { return payload; }
        public void SetPayload(byte[] value) { payload = value; }

        public byte[] GetCipherText() { return cipherText; }
        public void SetCipherText(byte[] value) { cipherText = value; }

        public byte[] GetAuxiliaryData() { return auxiliaryData; }
        public void SetAuxiliaryData(byte[] value) { auxiliaryData = value; }

        public bool GetArmored() { return armored; }
        public void SetArmored(bool value) { armored = value; }

        public byte[] GetCertificateBytes() { return certificateBytes; }
        public void SetCertificateBytes(byte[] value) { certificateBytes = value; }

        public string GetPassphrase() { return passphrase; }
        public void SetPassphrase(string value) { passphrase = value; }

        public string GetNonce() { return nonce; }
        public void SetNonce(string value) { nonce = value; }

        public string GetSignature() { return signature; }
        public void SetSignature(string value) { signature = value; }

        public string GetDescription() { return description; }
        public void SetDescription(string value) { description = value; }

        public bool GetCompressed() { return compressed; }
    }
}
