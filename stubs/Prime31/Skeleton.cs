// Temporary declarations, to be replaced by the plug-in stand-ins.
namespace Prime31 { public enum HTTPVerb { GET, POST } public class Utils { } }
public class StoreKitProduct { }
public class StoreKitTransaction { }
public class P31Error { }
public class FuseAPI { public class Mail { } public class Friend { } public enum AccountType { NONE } }
