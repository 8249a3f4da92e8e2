// Stand-in for the storage account's set-up: creates a blob container in Azurite with the emulator's account key.
const crypto = require("crypto");
const http = require("http");

const [port, container, account, key] = process.argv.slice(2);
const date = new Date().toUTCString();
const version = "2021-08-06";
const toSign = ["PUT", "", "", "", "", "", "", "", "", "", "", "",
    `x-ms-date:${date}`, `x-ms-version:${version}`, `/${account}/${account}/${container}`, "restype:container"].join("\n");
const signature = crypto.createHmac("sha256", Buffer.from(key, "base64")).update(toSign, "utf8").digest("base64");

const request = http.request({
    host: "127.0.0.1", port, method: "PUT", path: `/${account}/${container}?restype=container`,
    headers: { "x-ms-date": date, "x-ms-version": version, "Authorization": `SharedKey ${account}:${signature}`, "Content-Length": 0 }
}, response => {
    response.resume();
    const ok = response.statusCode === 201 || response.statusCode === 409;
    console.error(`container ${container}: ${response.statusCode}`);
    process.exit(ok ? 0 : 1);
});
request.on("error", error => { console.error(error.message); process.exit(1); });
request.end();
