/*
 * Tests the QueueX history buffers that DataSourceBufferAttribute provides, and the XML
 * serialization of DataSrcMapItem. The queue tests fill a queue through Filled and then dequeue,
 * enqueue or resize it. They check that Tail gives the newest item, index 0 the oldest, and
 * ToArray the order from oldest to newest. The map test serializes a list with XmlSerializer in
 * memory and reads it back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using ZALMEZO.RecordingInterface;
using Xunit;

namespace ZALMEZO.AnalysisCommon.Tests
{
    public class QueueXTests
    {
        private static QueueX<double> Filled(int count)
        {
            // Enqueues 0 to count - 1 into the attribute's time queue, so the item at position i
            // has the value i.
            QueueX<double> queue = new DataSourceBufferAttribute(4).TDTimeQueue;
            for (int i = 0; i < count; i++)
            {
                queue.Enqueue(i);
            }
            return queue;
        }

        [Fact]
        public void HistoryQueues_GiveNewestAndOldestBlocks()
        {
            DataSourceBufferAttribute attribute = new DataSourceBufferAttribute(4);
            // Tail on an empty queue returns null, and it later returns the same array instance
            // that was enqueued last.
            Assert.Null(attribute.TDBufferQueue.Tail());
            double[] older = { 1 };
            double[] newer = { 2 };
            attribute.TDBufferQueue.Enqueue(older);
            attribute.TDBufferQueue.Enqueue(newer);
            Assert.Same(newer, attribute.TDBufferQueue.Tail());
            Assert.Same(older, attribute.TDBufferQueue[0]);
        }

        [Fact]
        public void TailAndIndexer_FollowTheRingAfterItWraps()
        {
            // 128 items fill the ring, so the tail wraps to slot 0 and the newest is in slot 127.
            QueueX<double> queue = Filled(128);
            Assert.Equal(127, queue.Tail());

            // After two dequeues and two enqueues the queue holds 2 to 129, which is still 128
            // items, so index 128 throws IndexOutOfRangeException.
            queue.Dequeue();
            queue.Dequeue();
            queue.Enqueue(128);
            queue.Enqueue(129);
            Assert.Equal(129, queue.Tail());
            Assert.Equal(2, queue[0]);
            Assert.Equal(129, queue[127]);
            Assert.Throws<IndexOutOfRangeException>(() => queue[128]);
        }

        [Fact]
        public void InvokeSetCapacity_ShrinksFromOldest_AndGrowsKeepingOrder()
        {
            QueueX<double> shrunk = Filled(5);
            // Shrinking the queue holding 0 to 4 to a capacity of 3 drops the two oldest items.
            shrunk.InvokeSetCapacity(3);
            Assert.Equal(new double[] { 2, 3, 4 }, shrunk.ToArray());

            // The wrapped ring holds 1 to 128; after growing to 200 and adding 129, the indexer
            // gives 1 to 129 in order, so the items keep their order when the ring grows.
            QueueX<double> wrapped = Filled(128);
            wrapped.Dequeue();
            wrapped.Enqueue(128);
            wrapped.InvokeSetCapacity(200);
            wrapped.Enqueue(129);
            Assert.Equal(129, wrapped.Count);
            for (int i = 0; i < wrapped.Count; i++)
            {
                Assert.Equal(i + 1, wrapped[i]);
            }
            Assert.Equal(129, wrapped.Tail());
        }
    }

    public class DataSrcMapItemTests
    {
        [Fact]
        public void XmlRoundTrip_KeepsNames_AndLeavesSignalOut()
        {
            List<DataSrcMapItem> map = new List<DataSrcMapItem>
            {
                new DataSrcMapItem
                {
                    AnalysisNodeName = "FFT 1",
                    DataSrcInternalName = "ds-7",
                    RelatedSignalName = "Mic 1",
                    RelatedRecordingFile = "run1.rec",
                    RelatedSignal = new Signal()
                }
            };

            // Names survive the round trip through XmlSerializer, but RelatedSignal comes back
            // null, so the signal is not written out.
            XmlSerializer serializer = new XmlSerializer(typeof(List<DataSrcMapItem>));
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, map);
            List<DataSrcMapItem> read = (List<DataSrcMapItem>)serializer.Deserialize(new StringReader(writer.ToString()));

            DataSrcMapItem item = Assert.Single(read);
            Assert.Equal("FFT 1", item.AnalysisNodeName);
            Assert.Equal("ds-7", item.DataSrcInternalName);
            Assert.Equal("Mic 1", item.RelatedSignalName);
            Assert.Equal("run1.rec", item.RelatedRecordingFile);
            Assert.Null(item.RelatedSignal);
        }
    }
}
