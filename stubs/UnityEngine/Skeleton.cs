// Temporary declarations, to be replaced by the engine stand-in.
namespace UnityEngine.SocialPlatforms { public interface IAchievementDescription { } public interface IAchievement { } }
