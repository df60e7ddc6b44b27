// The product code keeps process-wide state (ConfigurationManager, which Mono switches to the web
// configuration when a SOAP client is made; the current directory; static singletons): the tests
// run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
