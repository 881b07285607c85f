/// <summary>
/// Enumerations for a yes/no flag, event phase, social provider, capture kind and in-app item kind,
/// each with fixed integer values.
/// </summary>
public enum AN_Bool {
	/// <summary>
	/// Yes is 0 and No is 1, the reverse of the usual true-equals-1 convention.
	/// </summary>
	Yes = 0,
	No = 1
}


public enum AN_SoomlaEventType {
    SOOMLA_EVENT_STARTED = 1,
    SOOMLA_EVENT_FINISHED = 2, 
    SOOMLA_EVENT_CNACELED = 3, 
    SOOMLA_EVENT_FAILED = 4	  
}


public enum AN_SoomlaSocialProvider {
    FACEBOOK = 1, 
    TWITTER = 2,
    GOOGLE = 3,
    INSTAGRAM = 4
}

public enum AN_CameraCaptureType {
    Thumbnail = 0,
    FullSizePhoto = 1
}

public enum AN_InAppType {
    Consumable = 0, NonConsumable = 1, Subscription = 2
}
