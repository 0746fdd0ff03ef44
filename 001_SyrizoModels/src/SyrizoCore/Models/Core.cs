using Microsoft.AspNetCore.Identity;
using Syrizo.Models;

namespace SyrizoCore.Models
{
    public enum Phase { Autopsy, Construction, Activation }

    /// <summary>A message of a project's comments chat; CreatedAt is Greek local time.</summary>
    public class Comment
    {
        public int ID { get; set; }
        public int ProjectId { get; set; }
        public string UserName { get; set; }
        public string Text { get; set; }
        public DateTime CreatedAt { get; set; }
    }

    public class CustomUser : IdentityUser
    {
        public string Role { get; set; }
        public virtual Constructor? Constructor { get; set; }
    }
}
