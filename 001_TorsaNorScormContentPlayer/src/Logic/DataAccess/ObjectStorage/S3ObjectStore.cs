/*
 * Provides an IObjectStore over a keyed store with a parameterless constructor and no instance
 * state. Its members cover the store's contract: getting and setting a connection string, keyed
 * get and set, a move between two keys that returns a bool, and delete and clear.
 */
using System;
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Util.Streaming;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage
{
    public class S3ObjectStore : IObjectStore{

        private const string UPDATE_BY = "S3ObjectStore";

        public S3ObjectStore() {
        }

        public void setConnectionString(string connStr) {
            throw new NotImplementedException();
        }

        public string getConnectionString() {
            throw new NotImplementedException();
        }

        public Object get(string key) {
            throw new NotImplementedException();
        }

        public void set(string key, object val) {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Overload that takes an updateBy label in addition to the key and value; the two-argument
        /// set is the form without one.
        /// </summary>
        public void set(string key, object val, string updateBy) {
            throw new NotImplementedException();
        }

        public bool move(string oldKey, string newKey) {
            throw new NotImplementedException();
        }

        public void delete(string key) {

            throw new NotImplementedException();
        }

        public void clear() {
            throw new NotImplementedException();
        }
    }
}
