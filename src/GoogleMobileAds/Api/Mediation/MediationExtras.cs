namespace GoogleMobileAds.Api.Mediation {
    using System.Collections.Generic;

    // Abstract class for network extras added to AdRequest to make ad network request.
    public abstract class MediationExtras {
        // Get the Android extra builder class name.
        public abstract string AndroidMediationExtraBuilderClassName {
            get;
        }

        // Get the iOS extra builder class name.
        public abstract string IOSMediationExtraBuilderClassName {
            get;
        }

        // Gets the network extra key-value pairs.
        public  Dictionary<string, string> Extras {
            get; protected set;
        }

        /// <summary>
        /// Starts with an empty dictionary so subclasses can add pairs at once. The protected
        /// setter still lets them replace it.
        /// </summary>
        public MediationExtras() {
            Extras = new Dictionary<string, string>();
        }
    }
}
