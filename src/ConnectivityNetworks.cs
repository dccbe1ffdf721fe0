/*
 * Lazily resolves the Road and Rail networks by name through the manager and caches them.
 */
namespace BelnoTor {
    public static class ConnectivityNetworks {
        public static ConnectivityNetwork Road {
            get {
                // Road returns null while no manager exists, and a null result is not cached, so
                // the lookup retries on the next access.
                if (_road == null && ConnectivityNetworkManager.instance) {
                    _road = ConnectivityNetworkManager.instance.GetNetwork("Road");
                }

                return _road;
            }
        }

        public static ConnectivityNetwork Rail {
            get {
                if (_rail == null) {
                    _rail = ConnectivityNetworkManager.instance.GetNetwork("Rail");
                }

                return _rail;
            }
        }

        private static ConnectivityNetwork _road;
        private static ConnectivityNetwork _rail;
    }
}
