using System.ComponentModel.DataAnnotations;

namespace Syrizo.Models
{
    public class Cabin
    {
        [Key]
        public int ID { get; set; }
        //Πόλη - Δήμος,               
        //Κωδικός Τριπλέτα, 
        //Κωδικός ΤΕΚ, 
        //Κωδικός ¨Τ1, 
        //Κωδικός από ΔΗΜΟΣ, 
        //Όνομα Καμπίνας, 
        //Διεύθυνση, 
        //Γεωγραφικό μήκος, 
        //Γεωγραφικό πλάτος
        public string CivilCenterName { get; set; }
        /// <summary>
        /// Every text column here is non-nullable with no default, so a new Cabin starts with nulls
        /// until each field is filled.
        /// </summary>
        public string Triplet  { get; set; }
        public string TekCode { get; set; }
        public string CodeTek { get; set; }
        public string CivilCenterCode { get; set; }
        public string CabinName { get; set; }
        public string Address { get; set; }
        public string Longitude { get; set; }
        public string Latitude { get; set; }
        /// <summary>
        /// Longitude and Latitude are stored as strings, so this joins them as written, e.g. "Main
        /// St (23.7, 37.9)"; a null part shows as empty text.
        /// </summary>
        public string AddressWithLongitudeLatitude { get { return $"{Address} ({Longitude}, {Latitude})"; } }
    }
}
