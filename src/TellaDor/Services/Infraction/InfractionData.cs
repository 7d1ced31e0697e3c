/*
 * Carries one infraction entry mapped by XmlSerializer from the ID and POINTS elements, both kept
 * as text, and ToString prints the two values for logs.
 */
using UnityEngine;

using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace TellaDor.Services.Infraction
{
    public class InfractionData
    {
        
        [System.Xml.Serialization.XmlElementAttribute("ID")]
        public string ID { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("POINTS")]
        public string Points { get; set; }

        public override string ToString()
        {
            return "[Infraction: ID=" + ID + ", POINTS=" + Points + "]";
        }


    }
}
