namespace Architect.Networks
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.Linq;
	using System.Net;
	using Architect.ArchitectureLevels;
	using Architect.ArchitectureLevels.DeviceComponents;
	using Architect.BaseObjects.TcpNetwork;
	using Architect.BaseObjects.Verifications;
	using Architect.Enums;
	using Architect.Properties;

	/// <summary>
	/// Helper for network equipment configuration
	/// </summary>
	public static class NetworkHelper
	{
		/// <summary>
		/// Method that verifies the IP address and descriptions for the conflicting nets.
		/// </summary>
		/// <param name="netNamesByGuidDict">The net names by unique id dictionary.</param>
		/// <param name="checkConflictingNetsDict">The check conflicting nets dictionary.</param>
		/// <returns>Messages for the invalid fields</returns>
		private static Dictionary<Guid, string> CheckForConflictingNets(Dictionary<Guid, string> netNamesByGuidDict, Dictionary<Guid, Dictionary<EthernetFieldsEnum, string>> checkConflictingNetsDict)
		{
			string error = string.Empty;
			Dictionary<Guid, string> errorDict = new Dictionary<Guid, string>();

			// Sorting by name fixes which net of a clashing pair gets the message: the later name
			// in sort order is always the one recorded, e.g. nets "A" and "B" clash and only B's
			// entry is set.
			List<KeyValuePair<Guid, string>> orderedNetNamesList = netNamesByGuidDict.OrderBy(x => x.Value).ToList();
			int orderedNetNamesCount = orderedNetNamesList.Count;
			for (int i = 0; i < orderedNetNamesCount - 1; i++)
			{
				Guid firstGuid = orderedNetNamesList[i].Key;
				string firstGuidName = orderedNetNamesList[i].Value;
				// Compares every unordered pair once; with n nets this is n*(n-1)/2 checks, and
				// zero or one net skips the loop entirely.
				for (int j = orderedNetNamesCount - 1; j > i; j--)
				{
					Guid nextGuid = orderedNetNamesList[j].Key;
					string nextGuidName = orderedNetNamesList[j].Value;
					if (CheckFirstAndNextNetSameNetwork(checkConflictingNetsDict[firstGuid][EthernetFieldsEnum.Gateway].GetIPAddress(), checkConflictingNetsDict[firstGuid][EthernetFieldsEnum.SubnetMask].GetIPAddress(), firstGuidName, checkConflictingNetsDict[nextGuid][EthernetFieldsEnum.Gateway].GetIPAddress(), checkConflictingNetsDict[nextGuid][EthernetFieldsEnum.SubnetMask].GetIPAddress(), nextGuidName, out error))
					{
						// A net clashing with several earlier nets keeps only the message from the
						// last comparison made.
						errorDict[nextGuid] = error;
					}
				}
			}

			return errorDict;
		}

		/// <summary>
		/// Method that validates the IP addressing fields.
		/// </summary>
		/// <param name="ethData">The Ethernet data that needs to be validated.</param>
		/// <param name="field">The field that needs to be validated.</param>
		/// <param name="subnetMask">The subnet mask.</param>
		/// <param name="gateway">The gateway.</param>
		/// <param name="ipAddressesToCheckConflict">The ip addresses to check conflict.</param>
		/// <returns>The IP Address</returns>
		private static IPAddress ValidateAddressField(EthernetData ethData, EthernetFieldsEnum field, IPAddress subnetMask, IPAddress gateway, Dictionary<EthernetFieldsEnum, IPAddress> ipAddressesToCheckConflict)
		{
			IPAddress ipAddress = null;
			string strIpAddress = ethData.GetFieldValue(field);
			string name = ethData.GetFieldName(field);
			bool itsValidIpAddress = CheckValidIPAddress(strIpAddress, name, out ipAddress, out string errorMessage);
			ethData.AddFieldErrorMessages(field, errorMessage);
			// Subnet-relative checks need both a parsed address and a subnet already accepted by
			// the gateway checks; otherwise only the format error is recorded.
			if (itsValidIpAddress && ethData.IsValidSubnet)
			{
				bool isValidIpGatewaySubnet = CheckIPAddressInGatewaySubnet(ipAddress, name, subnetMask, gateway, out errorMessage);
				ethData.AddFieldErrorMessages(field, errorMessage);
				if (isValidIpGatewaySubnet)
				{
					bool isSubnetLocalBroadcast = CheckLocalBroadcast(ipAddress, name, subnetMask, out errorMessage);
					ethData.AddFieldErrorMessages(field, errorMessage);
					bool isSubnetSubnetIdentifier = CheckSubnetIdentifier(ipAddress, name, subnetMask, out errorMessage);
					ethData.AddFieldErrorMessages(field, errorMessage);
					if (!isSubnetLocalBroadcast && !isSubnetSubnetIdentifier)
					{
						// Only addresses that passed every check join the duplicate check, so a
						// bad address is never also reported as a duplicate. Adding the same field
						// twice would throw, so each field is validated at most once per call.
						ipAddressesToCheckConflict.Add(field, ipAddress);
					}
				}
			}

			return ipAddress;
		}

		/// <summary>
		/// Method that validates the IP addressing of the Ethernet data of a device.
		/// </summary>
		/// <param name="ethData">The Ethernet data that needs to be validated.</param>
		/// <param name="device">The device that owns the Ethernet data.</param>
		private static void ValidateEthernetData(EthernetData ethData, ArchitectureLevelDevice device)
		{
			IPAddress gateway = null;
			IPAddress subnetMask = null;
			IPAddress strGateway = null;
			Dictionary<EthernetFieldsEnum, IPAddress> ipAddressesToCheckConflictDict = new Dictionary<EthernetFieldsEnum, IPAddress>();

			// Validate subnet mask
			bool subnetMaskValid = CheckValidSubnetMask(ethData.GetFieldValue(EthernetFieldsEnum.SubnetMask), out subnetMask, out string errorMessage);
			ethData.AddFieldErrorMessages(EthernetFieldsEnum.SubnetMask, errorMessage);

			// Validate the gateway
			bool gatewayValid = CheckValidGateway(ethData.GetFieldValue(EthernetFieldsEnum.Gateway), out gateway, out errorMessage);
			// The gateway must be parsed before the block below, which only runs when both the
			// gateway and the mask are valid.
			strGateway = gateway;
			ethData.AddFieldErrorMessages(EthernetFieldsEnum.Gateway, errorMessage);

			// Validate the combination of the gateway and the subnet mask
			if (gatewayValid && subnetMaskValid)
            {
				string gatewayName = EthernetFieldsEnum.Gateway.ToString();
				// The gateway enters the duplicate check even if it later proves to be a broadcast
				// or subnet identifier, so an address equal to it is still flagged.
				ipAddressesToCheckConflictDict.Add(EthernetFieldsEnum.Gateway, strGateway);
				bool isGatewayLocalBroadcast = CheckLocalBroadcast(strGateway, gatewayName, subnetMask, out errorMessage);
				ethData.AddFieldErrorMessages(EthernetFieldsEnum.Gateway, errorMessage);
				bool isGatewaySubnetIdentifier = CheckSubnetIdentifier(strGateway, gatewayName, subnetMask, out errorMessage);
				ethData.AddFieldErrorMessages(EthernetFieldsEnum.Gateway, errorMessage);
				// IsValidSubnet is only written here; when the gateway or mask is invalid it keeps
				// the value the EthernetData was created with.
				ethData.IsValidSubnet = subnetMaskValid && !isGatewayLocalBroadcast && !isGatewaySubnetIdentifier;
			}

			// Validate the primary IP Address 
			ValidateAddressField(ethData, EthernetFieldsEnum.IPAddress, subnetMask, strGateway, ipAddressesToCheckConflictDict);

			// Redundant partner fields are only validated for redundant devices; for other devices
			// their values and errors are left untouched.
			if (HalfClusterRedundancyHelper.IsRedundantDevice(device) || device.RedundancyType == RedundancyType.CpuRedundancy)
			{
				// Validate Non Active A IP Address when it is a simple expansion with simultaneous IP addres method
				// or when is a half cluster with everything different from FIXED.
				if ((ethData.IsExpansion && ethData.IpMethod != "FIXED") || (!ethData.IsExpansion && ethData.IpMethod == "SIMULTANEOUS"))
				{
					ValidateAddressField(ethData, EthernetFieldsEnum.IpANonActive, subnetMask, strGateway, ipAddressesToCheckConflictDict);
				}

				// If it is a expansion then B is Active
				if (ethData.IsExpansion)
				{
					// Validate the Active B IP Address if it is a expansion and the IP Address method is FIXED or MULTIPLE.
					if (ethData.IpMethod == "FIXED" || ethData.IpMethod == "MULTIPLE")
					{
						ValidateAddressField(ethData, EthernetFieldsEnum.IpBActive, subnetMask, strGateway, ipAddressesToCheckConflictDict);
					}
				}

				// Validate Non Active B IP Address if it is a expansion and the IP Address method is ACTIVE or MULTIPLE
				// or when it is a half cluster and the IP address method is SIMULTANEOUS.
				if ((ethData.IsExpansion && (ethData.IpMethod == "ACTIVE" || ethData.IpMethod == "MULTIPLE")) || (!ethData.IsExpansion && ethData.IpMethod == "SIMULTANEOUS"))
				{
					ValidateAddressField(ethData, EthernetFieldsEnum.IpBNonActive, subnetMask, strGateway, ipAddressesToCheckConflictDict);
				}
			}

			// Check conflicts with all ip addresses
			CheckIpConflictsInsideNet(ethData, ipAddressesToCheckConflictDict);
		}

		/// <summary>
		/// Method that validates the IP Addresses from all ethernet connectors.
		/// </summary>
		/// <param name="device">The device that needs validation.</param>
		/// <param name="modifiedNet">The network that was modified by the user.</param>
		public static void ValidateEthernetConnectors(ArchitectureLevelDevice device, Architect.ArchitectureLevels.DeviceComponents.Network modifiedNet)
		{
			Dictionary<Guid, Dictionary<EthernetFieldsEnum, string>> checkConflictingNetsDict = new Dictionary<Guid, Dictionary<EthernetFieldsEnum, string>>();
			Dictionary<Guid, string> netNamesByGuidDict = new Dictionary<Guid, string>();

			foreach (Network net in device.Nets)
			{
				// Plain networks have no addressing method and are treated as SIMULTANEOUS.
				string ipMethod = (net as HalfClusterNetwork)?.IPAddressingMethod.Name ?? "SIMULTANEOUS";

				// Verify Ip Address with subnet mask and port gateway.
				EthernetData ethData = new EthernetData(ipMethod, net.IsExpansion);
				ethData.AddField(EthernetFieldsEnum.SubnetMask, net.SubnetworkMask.Name, net.SubnetworkMask.Value);
				ethData.AddField(EthernetFieldsEnum.Gateway, net.GatewayAddress.Name, net.GatewayAddress.Value);

				ethData.AddField(EthernetFieldsEnum.IPAddress, net.IPAddress.Name, net.IPAddress.Value);
				if (net is HalfClusterNetwork halfClusterNetwork)
				{
					ethData.AddField(EthernetFieldsEnum.IpANonActive, halfClusterNetwork.NonActivePlcAIPAddress.Name, halfClusterNetwork.NonActivePlcAIPAddress.Value);
					ethData.AddField(EthernetFieldsEnum.IpBActive, halfClusterNetwork.ActivePlcBIPAddress.Name, halfClusterNetwork.ActivePlcBIPAddress.Value);
					ethData.AddField(EthernetFieldsEnum.IpBNonActive, halfClusterNetwork.NonActivePlcBIPAddress.Name, halfClusterNetwork.NonActivePlcBIPAddress.Value);
				}

				// Validation must run before IsValidSubnet is read below, since it sets that flag.
				ValidateEthernetData(ethData, device);
				Guid guid = net.ConnectionId;

				// Expansion nets and nets with an invalid subnet are left out of the cross-network
				// clash check.
				if (ethData.IsValidSubnet && !net.IsExpansion)
				{
					// Add throws if two nets share a ConnectionId.
					netNamesByGuidDict.Add(guid, net.Name);
					Dictionary<EthernetFieldsEnum, string> gatewayAndSubnetMaskDictionary = new Dictionary<EthernetFieldsEnum, string>
					{
						{ EthernetFieldsEnum.SubnetMask, ethData.GetFieldValue(EthernetFieldsEnum.SubnetMask) },
						{ EthernetFieldsEnum.Gateway, ethData.GetFieldValue(EthernetFieldsEnum.Gateway) },
					};

					checkConflictingNetsDict.Add(guid, gatewayAndSubnetMaskDictionary);
				}

				net.IPAddress.ErrorMessage = ethData.GetFieldErrorMessage(EthernetFieldsEnum.IPAddress);
				net.SubnetworkMask.ErrorMessage = ethData.GetFieldErrorMessage(EthernetFieldsEnum.SubnetMask);
				net.GatewayAddress.ErrorMessage = ethData.GetFieldErrorMessage(EthernetFieldsEnum.Gateway);

				if (net is HalfClusterNetwork halfClusterNetSetPlcAIP)
				{
					halfClusterNetSetPlcAIP.NonActivePlcAIPAddress.ErrorMessage = ethData.GetFieldErrorMessage(EthernetFieldsEnum.IpANonActive);
					halfClusterNetSetPlcAIP.ActivePlcBIPAddress.ErrorMessage = ethData.GetFieldErrorMessage(EthernetFieldsEnum.IpBActive);
					halfClusterNetSetPlcAIP.NonActivePlcBIPAddress.ErrorMessage = ethData.GetFieldErrorMessage(EthernetFieldsEnum.IpBNonActive);
				}
			}

			Dictionary<Guid, string> conflictMessageDictionary = CheckForConflictingNets(netNamesByGuidDict, checkConflictingNetsDict);
			foreach (KeyValuePair<Guid, string> kvp in conflictMessageDictionary)
			{
				// Every clash message is written to the modified net's gateway, so with several
				// clashes only the last one remains visible there.
				modifiedNet.GatewayAddress.ErrorMessage = kvp.Value;
			}
		}

		/// <summary>
		/// Check if it is local broadcast.
		/// </summary>
		/// <param name="ipAddress">The IP Addres to check.</param>
		/// <param name="mask">The subnet mask.</param>
		/// <returns>Boolean value to confirm if it is local broadcast</returns>
		private static bool IsLocalBroadcast(IPAddress ipAddress, IPAddress mask)
		{
			// BitConverter uses machine byte order, so these values are only compared or masked
			// against others converted the same way, never read as numbers.
			uint ip = BitConverter.ToUInt32(ipAddress.GetAddressBytes(), 0);
			uint subnetMask = BitConverter.ToUInt32(mask.GetAddressBytes(), 0);

			// One for subnet mask host bits
			bool itIsLocalBroadcast = (ip | subnetMask).Equals(UInt32.MaxValue);
			return itIsLocalBroadcast;
		}

		/// <summary>
		/// Check if it is subnet identifier.
		/// </summary>
		/// <param name="ipAddress">The IP Addres to check.</param>
		/// <param name="mask">The subnet mask.</param>
		/// <returns>Boolean value to confirm if it is subnet identifier</returns>
		private static bool IsSubnetIdentifier(IPAddress ipAddress, IPAddress mask)
		{
			uint ip = BitConverter.ToUInt32(ipAddress.GetAddressBytes(), 0);
			uint subnetMask = BitConverter.ToUInt32(mask.GetAddressBytes(), 0);

			// 0 for subnet mask host bits
			bool itIsSubnetIdentifier = (ip & ~subnetMask).Equals((uint)0);
			return itIsSubnetIdentifier;
		}

		/// <summary>
		/// Check if given Ip address and Gateway are part of the same subnet
		/// </summary>
		/// <param name="ipAddress">The given IP address</param>
		/// <param name="mask">The subnet mask</param>
		/// <param name="gateway">The Gateway address</param>
		/// <returns>true if IP address and Gateway are part of the same subnet</returns>
		private static bool IsIPAddressInGatewaySubnet(IPAddress ipAddress, IPAddress mask, IPAddress gateway)
		{
			if (!mask.Equals(IPAddress.Any) && !mask.Equals(IPAddress.None) && !gateway.Equals(IPAddress.Any))
			{
				uint ip = BitConverter.ToUInt32(ipAddress.GetAddressBytes(), 0);
				uint subnetMask = BitConverter.ToUInt32(mask.GetAddressBytes(), 0);
				uint gatewayAddress = BitConverter.ToUInt32(gateway.GetAddressBytes(), 0);

				uint networkBitsIpAddress = ip & subnetMask;
				uint networkBitsGateway = gatewayAddress & subnetMask;

				bool result = networkBitsIpAddress.Equals(networkBitsGateway);
				return result;
			}

			return true;
		}

		/// <summary>
		/// Method that checks if first and next IP Address are in the same network
		/// </summary>
		/// <param name="addressFirstNet">First net's gateway address</param>
		/// <param name="subnetMaskFirstNet">First net's subnet mask</param>
		/// <param name="addressNextNet">Next net's gateway</param>
		/// <param name="subnetMaskNextNet">Next net's subnet mask</param>
		/// <returns>True if the two IP addresses are in the same network</returns>
		private static bool IsFirstAndNextIPSameNetwork(IPAddress addressFirstNet, IPAddress subnetMaskFirstNet, IPAddress addressNextNet, IPAddress subnetMaskNextNet)
		{
			uint firstNetIpAddress = BitConverter.ToUInt32(addressFirstNet.GetAddressBytes(), 0);
			uint firstNetSubnetMask = BitConverter.ToUInt32(subnetMaskFirstNet.GetAddressBytes(), 0);
			uint nextNetIpAddress = BitConverter.ToUInt32(addressNextNet.GetAddressBytes(), 0);
			uint nextNetSubnetMask = BitConverter.ToUInt32(subnetMaskNextNet.GetAddressBytes(), 0);

			// Math.Min works on byte-order-dependent values, so the smaller number is not always
			// the shorter prefix; the networks are compared using only the bits this mask keeps.
			uint minSubnetMask = Math.Min(firstNetSubnetMask, nextNetSubnetMask);

			uint networkBitsIpAddressOne = firstNetIpAddress & minSubnetMask;
			uint networkBitsIpAddressTwo = nextNetIpAddress & minSubnetMask;

			if (networkBitsIpAddressOne == networkBitsIpAddressTwo)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Check if there are conflicts with the to be checked ip addresses
		/// </summary>
		/// <param name="ethData">The eth data.</param>
		/// <param name="ipAddressesToCheckConflict">The ip addresses to check conflict.</param>
		/// <returns>true if there are conflicts otherwise false.</returns>
		private static bool CheckIpConflictsInsideNet(EthernetData ethData, Dictionary<EthernetFieldsEnum, IPAddress> ipAddressesToCheckConflict)
        {
			string error = null;
			bool conflict = false;
			// Groups fields by address text so that only addresses used by two or more fields are
			// examined.
			var queryIpAddressesList = from x in ipAddressesToCheckConflict
										group x by x.Value.ToString() into y
										where y.Count() > 1
										select y;

			// Get the elements with same ip as arrays.
			foreach (var isIPAddress in queryIpAddressesList)
			{
				// Ordering by field makes each duplicate after the first get the message, naming
				// itself and the field just before it.
				var arrayOfIps = isIPAddress.OrderBy(x => x.Key).ToArray();
				for (int index = 1; index < arrayOfIps.Length; index++)
				{
					// Check conflicts between the elements inside a network
					CheckSameIP(arrayOfIps[index - 1].Value, arrayOfIps[index].Value, ethData.GetFieldName(arrayOfIps[index - 1].Key), ethData.GetFieldName(arrayOfIps[index].Key), out error);
					ethData.AddFieldErrorMessages(arrayOfIps[index].Key, error);
					conflict = true;
				}
			}

			return conflict;
        }

		/// <summary>
		/// Check same Ip Address
		/// </summary>
		/// <param name="ipFirst">First Ip Address to check equality</param>
		/// <param name="ipNext">Second IP Address to check equality</param>
		/// <param name="ipDescFirst">Friendly name for Ip Address first</param>
		/// <param name="ipDescNext">Friendly name for Ip Address second</param>
		/// <param name="errorMessage">Error message with the error for these two inputs if any</param>
		/// <returns>True if it contains an error, otherwise false</returns>
		[SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", Justification = "It is necessary to return both the bool value for the method and the errorMessage value")]
		public static bool CheckSameIP(IPAddress ipFirst, IPAddress ipNext, string ipDescFirst, string ipDescNext, out string errorMessage)
		{
			errorMessage = null;
			// A missing address is never a duplicate.
			if (ipFirst == null || ipNext == null)
			{
				return false;
			}

			if (ipFirst.Equals(ipNext))
			{
				errorMessage = string.Format(CultureInfo.InvariantCulture, Resources.EthernetHelper_SameIpAddress, ipDescFirst, ipDescNext);

				return true;
			}

			return false;
		}

		/// <summary>
		/// Check if there are conflicts with gateway addresses and net names
		/// </summary>
		/// <param name="addressFirstNet">First net's gateway address</param>
		/// <param name="subnetMaskFirstNet">First net's subnet mask</param>
		/// <param name="nameFirstNet">First net's name</param>
		/// <param name="addressNextNet">Next net's gateway</param>
		/// <param name="subnetmaskNextNet">Next net's subnet mask</param>
		/// <param name="nameNextNet">Next net's name</param>
		/// <param name="errorMessage">Error message with the error for these two inputs if any</param>
		/// <returns>True if it contains an error, otherwise false</returns>
		[SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", Justification = "It is necessary to return both the bool value for the method and the ipAddress value")]
		public static bool CheckFirstAndNextNetSameNetwork(
			IPAddress addressFirstNet, IPAddress subnetMaskFirstNet, string nameFirstNet,
			IPAddress addressNextNet, IPAddress subnetmaskNextNet, string nameNextNet, out string errorMessage)
		{
			errorMessage = null;

			// The clash is only reported when both names are present; otherwise false is returned
			// even though the networks overlap.
			if (IsFirstAndNextIPSameNetwork(addressFirstNet, subnetMaskFirstNet, addressNextNet, subnetmaskNextNet))
				if (nameFirstNet != null && nameNextNet != null)
				{
					errorMessage = string
						.Format(CultureInfo.InvariantCulture, Resources.EthernetHelper_ConflictingNets, nameFirstNet, nameNextNet);

					return true;
				}

			return false;
		}

		/// <summary>
		/// Checks if the text is a valid IP
		/// </summary>
		/// <param name="ipAddressValue">The IP address text</param>
		/// <param name="ipFieldName">IP field name where the error occurred (if any)</param>
		/// <param name="ipAddress">The valid IP address, or null otherwise</param>
		/// <param name="errorMessage">Error message to show if the IP address is not valid</param>
		/// <returns>True if the text contains a valid IP, otherwise false</returns>
		[SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", Justification = "It is necessary to return both the bool value for the method and the ipAddress value")]
		public static bool CheckValidIPAddress(string ipAddressValue, string ipFieldName, out IPAddress ipAddress, out string errorMessage)
		{
			ipAddress = null;
			errorMessage = null;

			// Accepts the device description form such as "[192, 168, 1, 1]" as well as dotted
			// text.
			string formattedIpAddress = ipAddressValue.ToIPAddress();
			var validIpAddress = formattedIpAddress.GetIPAddress();
			// A null address from a failed parse is rejected here too; the message shows the
			// normalised text.
			if (!validIpAddress.IsValidIPAddress())
			{
				errorMessage = string.Format(CultureInfo.InvariantCulture, Resources.EthernetHelper_InvalidIpOnField, formattedIpAddress, ipFieldName);
				return false;
			}

			ipAddress = validIpAddress;
			return true;
		}

		/// <summary>
		/// Checks if the text is a valid gateway
		/// </summary>
		/// <param name="gatewayAddressValue">The gateway address text</param>
		/// <param name="gatewayAddress">The valid gateway address, or null otherwise</param>
		/// <param name="errorMessage">Error message to show if the IP address is not valid</param>
		/// <returns>True if the textbox IP address contains a valid IP, otherwise false</returns>
		[SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", Justification = "It is necessary to return both the bool value for the method and the gatewayAddress value")]
		public static bool CheckValidGateway(string gatewayAddressValue, out IPAddress gatewayAddress, out string errorMessage)
		{
			errorMessage = null;
			gatewayAddress = null;

			string ipAddress = gatewayAddressValue.ToIPAddress();
			var gatewayIpAddress = ipAddress.GetIPAddress();
			if (!gatewayIpAddress.IsValidIPAddress())
			{
				errorMessage = string.Format(CultureInfo.InvariantCulture, Resources.EthernetHelper_InvalidGateway, ipAddress);
				return false;
			}

			gatewayAddress = gatewayIpAddress;
			return true;
		}

		/// <summary>
		/// Checks if the text is a valid subnet mask
		/// </summary>
		/// <param name="subnetMaskValue">The subnet mask text</param>
		/// <param name="errorMessage">Error message to show if the IP address is not valid as a subnet mask</param>
		/// <returns>True if the textbox IP address contains a valid IP, otherwise false</returns>
		[SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", Justification = "It is necessary to return both the bool value for the method and the subnetMask value")]
		public static bool CheckValidSubnetMask(string subnetMaskValue, out IPAddress subnetMask, out string errorMessage)
		{
			errorMessage = null;
			subnetMask = null;

			// An unparsable mask gives null, which IsValidSubnetMask rejects.
			string ipAddress = subnetMaskValue.ToIPAddress();
			var validIpAddressMask = ipAddress.GetIPAddress();
			if (!IsValidSubnetMask(validIpAddressMask))
			{
				errorMessage = string.Format(CultureInfo.InvariantCulture, Resources.EthernetHelper_InvalidSubnetMask, ipAddress);
				return false;
			}

			subnetMask = validIpAddressMask;
			return true;
		}

		/// <summary>
		/// Checks if the ip is a broadcast ip, and if whether this is the default gateway or not and shows an error message
		/// </summary>
		/// <param name="ipAddress">The Ip Address to check</param>
		/// <param name="ipFieldName">IP field name where the error occurred (if any)</param>
		/// <param name="subnetMask">The Subnet mask to check against</param>
		/// <param name="errorMessage">Error message to show</param>
		/// <returns>True if the ip is not valid/broadcast, would be incompatible</returns>
		[SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", Justification = "Out parameter needed to return two values")]
		public static bool CheckLocalBroadcast(IPAddress ipAddress, string ipFieldName, IPAddress subnetMask, out string errorMessage)
		{
			errorMessage = null;
			if (IsLocalBroadcast(ipAddress, subnetMask))
			{
				errorMessage = string.Format(CultureInfo.InvariantCulture, Resources.EthernetHelper_LocalBroadcastError, ipAddress, ipFieldName);

				return true;
			}

			return false;
		}

		/// <summary>
		/// Check if the ip is a subnet ip, if so, the subnetmask is wrong
		/// </summary>
		/// <param name="ipAddress">The Ip Adress to check</param>
		/// <param name="ipFieldName">IP field name where the error occurred (if any)</param>
		/// <param name="subnetMask">The subnet mask to check against</param>
		/// <param name="errorMessage">Error message to show</param>
		/// <returns>True if the subnetmask does not match with the ipadress, and would give conflict</returns>
		[SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", Justification = "It is necessary to return both the bool value for the method and the ipAddress value")]
		public static bool CheckSubnetIdentifier(IPAddress ipAddress, string ipFieldName, IPAddress subnetMask, out string errorMessage)
		{
			errorMessage = null;
			if (IsSubnetIdentifier(ipAddress, subnetMask))
			{
				errorMessage = string.Format(CultureInfo.InvariantCulture, Resources.EthernetHelper_SubnetIdentifierError, ipAddress, ipFieldName);

				return true;
			}

			return false;
		}

		/// <summary>
		/// Check if Ip Address belongs to Gateway network 
		/// </summary>
		/// <param name="ipAddress">The Ip Address to check</param>
		/// <param name="fieldName">The field name to check</param>
		/// <param name="subnetMask">The subnet mask to check against</param>
		/// <param name="gateway">The gateway to check against</param>
		/// <param name="errorMessage">Error message to show</param>
		/// <returns>True if the ip belongs to gateway Network</returns>
		[SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", Justification = "It is necessary to return both the bool value for the method and the ipAddress value")]
		public static bool CheckIPAddressInGatewaySubnet(IPAddress ipAddress, string fieldName, IPAddress subnetMask, IPAddress gateway, out string errorMessage)
		{
			errorMessage = null;
			if (!IsIPAddressInGatewaySubnet(ipAddress, subnetMask, gateway))
			{
				errorMessage = string.Format(CultureInfo.InvariantCulture, Resources.EthernetHelper_IPGatewayNotSameNetwork, ipAddress, fieldName);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Method that verifies if the mask is actually a subnet mask or not
		/// </summary>
		/// <param name="subnetMask">The subnet mask to validate</param>
		/// <returns>True if valid subnet mask</returns>
		public static bool IsValidSubnetMask(IPAddress subnetMask)
		{
			if (subnetMask == null)
			{
				return false;
			}

			bool firstNetMaskFound = false;

			// Assumes IPv4 dotted text; each octet must be one run of ones then zeros.
			string[] octetsSubnetMask = subnetMask.ToString().Split('.');

			string octetBinary = null;
			foreach (string decOctet in octetsSubnetMask)
			{
				// Convert Octet into binary octet.
				octetBinary = Convert.ToString(int.Parse(decOctet, CultureInfo.InvariantCulture), 2);

				// Add leading zeroes to complete 8bits
				octetBinary = octetBinary.PadLeft(8, '0');

				// NetMask using 255.0.255.0 not valid.
				if (octetBinary.Contains("01"))
				{
					return false;
				}

				// After detecting a 0 bit, as in .0.255. then is not a valid NetMask
				if (firstNetMaskFound && octetBinary.Contains("1"))
				{
					return false;
				}

				if (octetBinary.Contains("0"))
				{
					firstNetMaskFound = true;
				}
			}

			// 255.255.255.255 and 0.0.0.0 are not valid NetMasks.
			return !subnetMask.Equals(IPAddress.Any) && !subnetMask.Equals(IPAddress.Broadcast);
		}

		/// <summary>
		/// Checks if the text is from a valid Ip Address.
		/// </summary>
		/// <param name="ipAddress">The Ip Address to check</param>
		/// <returns>True if is valid Ip Address</returns>
		public static bool IsValidIPAddress(this IPAddress ipAddress)
		{
			if (ipAddress != null && int.TryParse(ipAddress.ToString().Split('.')[0], out int firstOctet))
			{
				// An IpAddress of 127.x.x.x is a loopback IpAddress, 
				// 0.x.x.x is reserved for this network
				// and any address greater than 223 is multicast or reserved
				if (firstOctet != 0 && firstOctet != 127 && firstOctet < 224)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Converts the Hw Catalog text (in device description) for an IP address into an standard IP address.
		/// </summary>
		/// <param name="devDescAddress">The device description address.</param>
		/// <returns>Returns the device description address formatted.</returns>
		public static string ToIPAddress(this string devDescAddress)
		{
			// Throws on null input; strips brackets and turns commas, with or without a space,
			// into dots.
			return devDescAddress.Trim('[', ']').Replace(", ", ".").Replace(",", ".");
		}

		/// <summary>
		/// Given a text, obtains a valid IPAddress from it
		/// </summary>
		/// <param name="ipAddressValue">The IP address value to parse</param>
		/// <returns>An IP Address if the value was valid, or null otherwise</returns>
		public static IPAddress GetIPAddress(this string ipAddressValue)
		{
			// Leading zeros are removed before parsing so octets such as "010" are read as
			// decimal.
			var success = IPAddress.TryParse(TcpVerifier.RemoveLeadingZeros(ipAddressValue.ToIPAddress()), out IPAddress ipAddress);

			return success ? ipAddress : null;
		}
	}
}
