/*
 * Defines a floor entity with a free-text name and a fixed set of Greek floor-name strings.
 */
using System.ComponentModel.DataAnnotations;

namespace Syrizo.Models
{
    public class Floor
    {
        [Key]
        public int ID { get; set; }
        public string? FloorName { get; set; }
    }

    /// <summary>
    /// Getter-only static properties, so each name is fixed text that callers cannot reassign;
    /// levels below ground use -3, -2 and Υπόγειο.
    /// </summary>
    public static class FloorsString
    {
        public static string Minus3 { get; } = "-3";
        public static string Minus2 { get; } = "-2";
        public static string Basement { get; } = "Υπόγειο";
        public static string GroundFloor { get; } = "Ισόγειο";
        public static string FirstFloor { get; } = "1ος";
        public static string SecondFloor { get; } = "2ος";
        public static string ThirdFloor { get; } = "3ος";
        public static string FourthFloor { get; } = "4ος";
        public static string FifthFloor { get; } = "5ος";
        public static string SixthFloor { get; } = "6ος";

    }
}
