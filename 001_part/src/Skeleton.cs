// Temporary declarations, to be replaced by the game's own classes.
public class FacebookFriend { }
public class FacebookFriendList : UnityEngine.MonoBehaviour { }
public class ZombieControl : UnityEngine.MonoBehaviour { }
public class LevelLoader : UnityEngine.MonoBehaviour { }
public class InfoCardEndGameButton : UnityEngine.MonoBehaviour { }
public class FacebookGift { public class FacebookMessage { } }
