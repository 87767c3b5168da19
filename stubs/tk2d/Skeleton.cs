// Temporary declarations, to be replaced by the tk2d and iTween stand-ins.
public class tk2dProgressBar : UnityEngine.MonoBehaviour { }
public class tk2dAnimatedSprite : tk2dSprite { }
public class iTween { public enum EaseType { linear } }
