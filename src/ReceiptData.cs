/*
 * Parses a purchase receipt string as a JSON object, keeping its Store and TransactionID fields
 * and decoding its Payload as Google Play payload data, whose signature and JSON are exposed for
 * validation.
 */
using System.Collections.Generic;
using CoreFramework.Json;

namespace FrameworkOverlay
{
	public sealed class ReceiptData
	{
		private const string k_keyStore                       	= "Store";
		private const string k_keyTransactionID               	= "TransactionID";
		private const string k_keyPayload                     	= "Payload";

		private GooglePlayPayloadData    m_googlePlayPayload;
		private string                         m_payload = string.Empty;

		public ReceiptData(string dataString)
		{
			Dictionary<string, object> responseReceipt = JsonWrapper.AsDictionary(JsonWrapper.Deserialize(dataString));
			m_store         = JsonWrapper.AsString(JsonWrapper.GetValue(responseReceipt, k_keyStore));
			m_transactionID = JsonWrapper.AsString(JsonWrapper.GetValue(responseReceipt, k_keyTransactionID));
			m_payload       = JsonWrapper.AsString(JsonWrapper.GetValue(responseReceipt, k_keyPayload));
			m_googlePlayPayload = new GooglePlayPayloadData();
			// The payload is always decoded as Google Play data, whatever store the receipt names.
			m_googlePlayPayload.Deserialize(m_payload);
		}

		public string 							m_store                       		{ get; private set; }
		public string 							m_transactionID               	{ get; private set; }

		public string GetSignature()														{ return m_googlePlayPayload.m_signature; }
		/// <summary>
		/// IAPService treats an empty value here as an invalid receipt.
		/// </summary>
		public string GetReceipt()															{ return m_googlePlayPayload.m_json; }
	}
}
