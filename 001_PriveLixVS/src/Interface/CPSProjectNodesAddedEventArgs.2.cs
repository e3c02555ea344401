namespace PriveLix.VS.Interface
{
	public delegate void CPSProjectNodesAddedEventHandler(object sender, CPSProjectNodesAddedEventArgs e);
}
