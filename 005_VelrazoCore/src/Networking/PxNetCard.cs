/*
 * Lists the machine's network adapters with their MAC address, description and IPv4 address.
 * GetNetCards skips tunnel adapters and those without a hardware address, formats each address as
 * colon-separated hex pairs and keeps at most one IPv4 address per adapter, or an empty string
 * when it has none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Velrazo.Core.Networking
{
    public class PxNetCard
    {
        protected string _MAC = String.Empty;
        protected string _description = String.Empty;
        protected string _ipAddress = String.Empty;

        public PxNetCard(string mac, string description, string ipAddress)
        {
            _MAC = mac;
            _description = description;
            _ipAddress = ipAddress;
        }

        public string MAC
        {
            get { return _MAC; }
        }

        public string Description
        {
            get { return _description; }
        }

        public string IPAddress
        {
            get { return _ipAddress; }
        }

        /// <summary>
        /// Returns three lines, each ending in a newline.
        /// </summary>
        public override string ToString()
        {
            return string.Format("MAC : {0}\n", MAC) +
                   string.Format("Descr : {0}\n", Description) +
                   string.Format("IP : {0}\n", IPAddress);
        }
    }

    public class PxNetCards : List<PxNetCard>
    {
        public PxNetCards()
        {

        }

        public static PxNetCards GetNetCards()
        {
            PxNetCards cards = new PxNetCards();
            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                var macObj = nic.GetPhysicalAddress();
                string MAC = String.Empty;
                if (nic.NetworkInterfaceType == NetworkInterfaceType.Tunnel)
                {
                    continue;
                }
                // Interfaces whose PhysicalAddress text is empty, meaning no hardware address, are
                // skipped.
                if (String.IsNullOrEmpty(macObj.ToString()))
                {
                    continue;
                }

                // Each byte becomes two uppercase hex digits, so bytes 0, 26 and 43 give 00:1A:2B.
                MAC = String.Join(":",
                    (from z in nic.GetPhysicalAddress().GetAddressBytes()
                     select z.ToString("X2")).ToArray());

                string adapterDesc = nic.Description;

                string ipAddress = String.Empty;
                // When an adapter has several IPv4 addresses the last one listed wins; IPv6
                // addresses are ignored.
                foreach (var ip in nic.GetIPProperties().UnicastAddresses)
                {
                    if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        ipAddress = ip.Address.ToString();
                    }
                }
                PxNetCard card = new PxNetCard(MAC, adapterDesc, ipAddress);
                cards.Add(card);
            }
            return cards;
        }
    }
}
