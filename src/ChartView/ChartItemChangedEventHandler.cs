/*
 * Delegate signature for handlers that receive a ChartItemEventArgs.
 */
namespace Gardatra.DataView.ChartView
{
    internal delegate void ChartItemChangedEventHandler(object sender, ChartItemEventArgs arg);
}
